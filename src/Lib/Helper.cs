/*
 * Wraps every backend request behind one lazily created instance, which supplies a shared
 * cancellation token and the signed-in user's Id and CKey. The user is read from the local
 * database on first use and then cached. Login saves the returned user, and LogOff clears both the
 * stored copy and the in-memory caches. Calls that need a user return a failed response with an
 * empty message, without contacting the service, when nobody is signed in. Lookup lists come
 * either from the service, which also writes them to the local database, or from that database
 * alone. LoadLists fetches them one after another.
 */
using Lib.Entity;
using Lib.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Lib
{
    /// <summary>
    /// Helper to wrap all API requests.
    /// </summary>
    public class Helper
    {
        #region Members
        /// <summary>
        /// Every request made through this instance uses this one source's token, so cancelling it
        /// would affect all of them. It is readonly and is created only in the constructor.
        /// </summary>
        internal readonly CancellationTokenSource DefaultCts;
        private static Helper cCurrentInstance;
        /// <summary>
        /// Cached signed-in user. It is null until CurrentUser finds one in the database, and
        /// LogOff sets it back to null.
        /// </summary>
        private User mUser = null;

        /// <summary>
        /// Set only by LoadLists, and only when the region request succeeds.
        /// </summary>
        private List<Region> mRegions;
        /// <summary>
        /// In-memory favourites. It is null until a favourite call runs, and again after LogOff;
        /// IsFavorite treats null like an empty list.
        /// </summary>
        private List<Ad> mFavorites;
        #endregion

        #region Properties
        /// <summary>
        /// Creates the single instance on first access and returns that same instance afterwards.
        /// The private constructor keeps other code from making more.
        /// </summary>
        public static Helper Current
        {
            get
            {
                if (cCurrentInstance == null)
                    cCurrentInstance = new Helper();
                return cCurrentInstance;
            }
        }

        /// <summary>
        /// Queries the database only while the cache is null. If no user is stored, the result
        /// stays null and the next read queries again.
        /// </summary>
        public User CurrentUser
        {
            get
            {
                if (mUser == null)
                    mUser = Database.UserManager.Current.Get();
                return mUser;
            }
        }
        #endregion

        #region Constructor
        private Helper()
        {
            DefaultCts = new CancellationTokenSource();
        }
        #endregion

        #region User
        /// <summary>
        /// On success, the typed password is copied onto the returned user before it is saved.
        /// mUser is not touched here, so CurrentUser picks up the saved user only if its cache was
        /// still null.
        /// </summary>
        public async Task<Response<User>> Login(Login login)
        {
            var response = await UserService.Current.Login(login, DefaultCts.Token);
            if (response.Success)
            {
                response.Data.Password = login.Password;
                Database.UserManager.Current.Save(response.Data);
            }
            return response;
        }

        /// <summary>
        /// On success, signs in with the new user's Email as username plus its password, and
        /// returns that login's response. On failure, only Success and Message are copied into a
        /// new response, so no user data is returned.
        /// </summary>
        public async Task<Response<User>> CreateUser(User user)
        {
            var response = await UserService.Current.Create(user, DefaultCts.Token);
            if (response.Success)
            {
                var login = new Login();
                login.Password = user.Password;
                login.Username = user.Email;
                return await this.Login(login);
            }
            return new Response<User> { Success = response.Success, Message = response.Message };
        }

        public async Task<Response> ForgotPassword(ForgotPassword forgot)
        {
            return await UserService.Current.ForgotPassword(forgot, DefaultCts.Token);
        }

        /// <summary>
        /// The list is created before the user check, so it exists even when the call returns
        /// early. The ad is added only after the server reports success and only if no ad with the
        /// same Id is already present, which keeps the list free of duplicates.
        /// </summary>
        public async Task<Response> AddFavorite(Ad ad)
        {
            if (mFavorites == null)
                mFavorites = new List<Ad>();

            if (CurrentUser==null)
                return new Response { Success = false, Message = "" };

            var response = await UserService.Current.AddFavorite(new FavoriteReferer { UserId = CurrentUser.Id, CKey = CurrentUser.CKey, AdId = ad.Id }, DefaultCts.Token);
            if (response.Success && !IsFavorite(ad))
                mFavorites.Add(ad);
            return response;
        }

        /// <summary>
        /// The local list is filtered before the user check and before the server call. The ad
        /// therefore leaves the cache even if the request fails or nobody is signed in. Example:
        /// ids [3, 7] with id 7 become [3].
        /// </summary>
        public async Task<Response> RemoveFavorite(int id)
        {
            if (mFavorites == null)
                mFavorites = new List<Ad>();
            else
                mFavorites = mFavorites.Where(a => a.Id != id).ToList();

            if (CurrentUser == null)
                return new Response { Success = false, Message = "" };

            return await UserService.Current.RemoveFavorite(new FavoriteReferer { UserId = CurrentUser.Id, CKey = CurrentUser.CKey, AdId = id }, DefaultCts.Token);
        }

        /// <summary>
        /// A successful call replaces the whole cache, and null Data gives an empty list. A failed
        /// call leaves the cache as it was.
        /// </summary>
        public async Task<Response<FavoriteList>> GetFavorites()
        {
            if (CurrentUser == null)
                return new Response<FavoriteList> { Success = false, Message = "" };

            var response = await AdService.Current.GetFavorites(new FavoriteReferer { UserId = CurrentUser.Id, CKey = CurrentUser.CKey }, DefaultCts.Token);
            if (response.Success)
                mFavorites = response.Data == null ? new List<Ad>() : response.Data.Favorites;
            return response;
        }

        /// <summary>
        /// Matches on Id only, so a different Ad object with the same Id counts as a favourite.
        /// </summary>
        public bool IsFavorite(Ad ad)
        {
            if (mFavorites == null || mFavorites.Count == 0)
                return false;

            return mFavorites.Any(a => a.Id == ad.Id);
        }

        public async Task<Response> AdOpened(int id)
        {
            return await AdService.Current.AdOpened(id, DefaultCts.Token);
        }

        public async Task<Response<City>> GetCityName(City city)
        {
            return await AdService.Current.GetCityName(city, DefaultCts.Token);
        }
        #endregion

        #region Ad
        /// <summary>
        /// Search and the lookups near it need no user; they pass the request straight to the
        /// service with the shared token.
        /// </summary>
        public async Task<Response<AdList>> Search(Search search)
        {
            return await AdService.Current.Search(search, DefaultCts.Token);
        }

        public async Task<Response<Ad>> GetAd(int id)
        {
            return await AdService.Current.GetAd(id, DefaultCts.Token);
        }

        /// <summary>
        /// Writes the user's Id and CKey into the caller's object, which changes it in place,
        /// before sending it.
        /// </summary>
        public async Task<Response> SortImages(SortAdImages ad)
        {
            if (CurrentUser == null)
                return new Response<Ad> { Success = false, Message = "" };

            ad.UserId = CurrentUser.Id;
            ad.CKey = CurrentUser.CKey;
            return await AdService.Current.SortImages(ad, DefaultCts.Token);
        }

        public async Task<Response<List<PaymentType>>> GetPaymentTypes()
        {
            return await AdService.Current.GetPaymentTypes(DefaultCts.Token);
        }

        public async Task<Response<ModelData>> GetBaseMCInfo(BasicInfoReferer basicInfo)
        {
            return await AdService.Current.GetBaseMCInfo(basicInfo, DefaultCts.Token);
        }

        public async Task<Response> DeleteImages(int imageId, int adId)
        {
            if (CurrentUser == null)
                return new Response<Ad> { Success = false, Message = "" };

            return await AdService.Current.DeleteImages(new DeleteAdImage { ImageId = imageId, AdId = adId, UserId = CurrentUser.Id, CKey = CurrentUser.CKey }, DefaultCts.Token);
        }

        /// <summary>
        /// Overwrites any UserId and CKey the caller set with those of the signed-in user.
        /// </summary>
        public async Task<Response<AdList>> GetMyAds(MyAds myAds)
        {
            if (CurrentUser == null)
                return new Response<AdList> { Success = false, Message = "" };

            myAds.UserId = CurrentUser.Id;
            myAds.CKey = CurrentUser.CKey;
            return await AdService.Current.GetMyAds(myAds, DefaultCts.Token);
        }

        public async Task<Response<Ad>> UpdateAd(Ad ad)
        {
            if (CurrentUser == null)
                return new Response<Ad> { Success = false, Message = "" };

            ad.UserId = CurrentUser.Id;
            ad.CKey = CurrentUser.CKey;
            return await AdService.Current.Update(ad, DefaultCts.Token);
        }

        public async Task<Response> DeleteAd(int id)
        {
            if (CurrentUser == null)
                return new Response<Ad> { Success = false, Message = "" };

            return await AdService.Current.Delete(new AdDelete { UserId = CurrentUser.Id, CKey = CurrentUser.CKey, Id = id }, DefaultCts.Token);
        }

        /// <summary>
        /// Sends only the user's Id and CKey; the new ad comes back in the response.
        /// </summary>
        public async Task<Response<Ad>> CreateAd()
        {
            if (CurrentUser == null)
                return new Response<Ad> { Success = false, Message = "" };

            return await AdService.Current.CreateAd(CurrentUser.Id, CurrentUser.CKey, DefaultCts.Token);
        }

        /// <summary>
        /// The image bytes are passed to the service unchanged.
        /// </summary>
        public async Task<Response<Image>> UploadImage(int adId, Byte[] image)
        {
            if (CurrentUser == null)
                return new Response<Image> { Success = false, Message = "" };

            return await AdService.Current.UploadImage(CurrentUser.Id, CurrentUser.CKey, adId, image, DefaultCts.Token);
        }

        /// <summary>
        /// Each request sits in its own try block, so an exception is written to the console and
        /// the remaining requests still run. A response that simply reports failure is not logged.
        /// Apart from regions, results are not kept here, but the service-backed getters save
        /// successful lists to the database. Brands and models are fetched for both values of
        /// active.
        /// </summary>
        public async Task LoadLists()
        {
            try
            {
                var response = await Helper.Current.GetRegions();
                if (response.Success)
                    mRegions = response.Data;
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            try
            {
                await Helper.Current.GetCityName(new City { Zip = 8000 });
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            try
            {
                await Helper.Current.GetColors();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            try
            {
                await Helper.Current.GetKinds();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            try
            {
                await Helper.Current.GetAccessories();
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            try
            {
                await Helper.Current.GetBrands(true);
                await Helper.Current.GetBrands(false);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }

            try
            {
                var brand = "Kawasaki";
                await Helper.Current.GetModels(true, brand);
                await Helper.Current.GetModels(false, brand);
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.ToString());
            }
        }
        #endregion

        #region Store
        /// <summary>
        /// Reads the database on every call and neither uses nor fills the mUser cache.
        /// </summary>
        public User GetUser()
        {
            return Database.UserManager.Current.Get();
        }

        /// <summary>
        /// After this, the next CurrentUser read queries the database again. mRegions is kept.
        /// </summary>
        public void LogOff()
        {
            Database.UserManager.Current.Remove();
            mUser = null;
            mFavorites = null;
        }

        /// <summary>
        /// With fromService true, the service is called and a successful list is saved to the
        /// database before returning. With false, the database alone is read, and Success is true
        /// only when at least one item comes back. Example: an empty table gives Success false, an
        /// empty Data list and an empty Message. The getters below follow the same pattern.
        /// </summary>
        public async Task<Response<List<Color>>> GetColors(bool fromService = true)
        {
            Response<List<Color>> response;
            if (fromService)
            {
                response = await AdService.Current.GetColors(DefaultCts.Token);
                if (response.Success)
                    Database.AdManager.Current.SaveColors(response.Data);
                return response;
            }
            else
            {
                var localResponse = new Response<List<Color>>();
                var temp = Database.AdManager.Current.GetColors();
                localResponse.Success = (temp.Count==0?false:true);
                localResponse.Data = temp;
                localResponse.Message = "";
                return localResponse;
            }
        }

        public async Task<Response<List<Kind>>> GetKinds(bool fromService = true)
        {
            Response<List<Kind>> response;
            if (fromService)
            {
                response = await AdService.Current.GetKinds(DefaultCts.Token);
                if (response.Success)
                    Database.AdManager.Current.SaveKinds(response.Data);
                return response;
            }
            else
            {
                var localResponse = new Response<List<Kind>>();
                var temp = Database.AdManager.Current.GetKinds();
                localResponse.Success = (temp.Count == 0 ? false : true);
                localResponse.Data = temp;
                localResponse.Message = "";
                return localResponse;
            }
        }

        public async Task<Response<List<Accessory>>> GetAccessories(bool fromService = true)
        {
            Response<List<Accessory>> response;
            if (fromService)
            {
                response = await AdService.Current.GetAccessories(DefaultCts.Token);
                if (response.Success)
                    Database.AdManager.Current.SaveAccessories(response.Data);
                return response;
            }
            else
            {
                var localResponse = new Response<List<Accessory>>();
                var temp = Database.AdManager.Current.GetAccessories();
                localResponse.Success = (temp.Count == 0 ? false : true);
                localResponse.Data = temp;
                localResponse.Message = "";
                return localResponse;
            }
        }

        /// <summary>
        /// The local branch does not pass active to the database read; only the service call uses
        /// it.
        /// </summary>
        public async Task<Response<List<Brand>>> GetBrands(bool active, bool fromService = true)
        {
            Response<List<Brand>> response;
            if (fromService)
            {
                response = await AdService.Current.GetBrands(active, DefaultCts.Token);
                if (response.Success)
                    Database.AdManager.Current.SaveBrands(response.Data);
                return response;
            }
            else
            {
                var localResponse = new Response<List<Brand>>();
                var temp = Database.AdManager.Current.GetBrands();
                localResponse.Success = (temp.Count == 0 ? false : true);
                localResponse.Data = temp;
                localResponse.Message = "";
                return localResponse;
            }
        }

        /// <summary>
        /// The local branch reads models without filtering on active or brand.
        /// </summary>
        public async Task<Response<List<Model>>> GetModels(bool active, string brand, bool fromService = true)
        {
            Response<List<Model>> response;
            if (fromService)
            {
                response = await AdService.Current.GetModels(active, brand, DefaultCts.Token);
                if (response.Success)
                    Database.AdManager.Current.SaveModels(response.Data);
                return response;
            }
            else
            {
                var localResponse = new Response<List<Model>>();
                var temp = Database.AdManager.Current.GetModels();
                localResponse.Success = (temp.Count == 0 ? false : true);
                localResponse.Data = temp;
                localResponse.Message = "";
                return localResponse;
            }
        }

        public async Task<Response<List<Region>>> GetRegions(bool fromService = true)
        {
            Response<List<Region>> response;
            if (fromService)
            {
                response = await AdService.Current.GetRegions(DefaultCts.Token);
                if (response.Success)
                    Database.AdManager.Current.SaveRegions(response.Data);
                return response;
            }
            else
            {
                var localResponse = new Response<List<Region>>();
                var temp = Database.AdManager.Current.GetRegions();
                localResponse.Success = (temp.Count == 0 ? false : true);
                localResponse.Data = temp;
                localResponse.Message = "";
                return localResponse;
            }
        }
        #endregion

        #region Other
        /// <summary>
        /// A user is optional here. UserId is filled in only when someone is signed in; otherwise
        /// the message keeps whatever UserId it already had.
        /// </summary>
        public async Task<Response> SendMessage(Message message)
        {
            if (CurrentUser != null)
                message.UserId = CurrentUser.Id;

            return await AdService.Current.SendMessage(message, DefaultCts.Token);
        }

        /// <summary>
        /// Needs a signed-in user, whose Id and CKey are sent along with the ad id and registration
        /// id.
        /// </summary>
        public async Task<Response<RegistrationData>> GetDataFromRegisterId(int adId, string registrationId)
        {
            if (CurrentUser == null)
                return new Response<RegistrationData> { Success = false, Message = "" };

            return await AdService.Current.GetDataFromRegisterId(CurrentUser.Id, CurrentUser.CKey, adId, registrationId, DefaultCts.Token);
        }
        #endregion
    }
}
