/*
 * Client-side calls for the ad part of the service, each tied to one operation code. Every method
 * either builds a fresh request object or takes the caller's, stamps the code into RefererCode,
 * and hands it to BaseService.Post. Post posts JSON to the one base URL and returns the
 * deserialized Response or Response<T>. UploadImage alone sends raw bytes to the upload URL,
 * passing its code as "ref" in the query. A failed HTTP status surfaces as a ServiceException
 * thrown from Post. Access goes through the lazily created Current instance.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Lib.Entity;
using Lib.Service;

namespace Lib.Service
{
    class AdService : BaseService
    {
        #region public properties

        /// <summary>
        /// Created on the first read of Current and reused afterward.
        /// </summary>
        private static AdService cInstance;
        public static AdService Current
        {
            get
            {
                if (cInstance == null)
                {
                    cInstance = new AdService();
                }
                return cInstance;
            }
        }

        #endregion

        #region private properties

        #endregion

        #region interface methods
        #region private functions



        #endregion

        #region constructors and destructors


        #endregion

        #region table methods


        #endregion

        #endregion

        #region public

        /// <summary>
        /// The user id, key and ad id go in the query string because the body holds only the image
        /// bytes. cKey is not URL-encoded, so reserved characters in it would break the query.
        /// </summary>
        public async Task<Response<Image>> UploadImage(int userId, string cKey, int adId,  byte[] data, CancellationToken ct)
        {
            // The leading "?" matters because the byte Post appends this text directly to the
            // upload base URL.
            var url = string.Format("?userid={0}&cKey={1}&id={2}&ref=imageupload", userId, cKey, adId);
            return await Post<Response<Image>>(data, url, ct);
        }

        /// <summary>
        /// Only the user id, key and code are sent; the reply is read as an Ad.
        /// </summary>
        public async Task<Response<Ad>> CreateAd(int userId, string cKey, CancellationToken ct)
        {
            var ad = new AdCreate();
            ad.RefererCode = "createad";
            ad.UserId = userId;
            ad.CKey = cKey;

            return await Post<Response<Ad>>(ad, ct);
        }

        public async Task<Response<List<Region>>> GetRegions(CancellationToken ct)
        {
            var referer = new Referer();
            referer.RefererCode = "getregions";
            return await Post<Response<List<Region>>>(referer, ct);
        }

        /// <summary>
        /// Mutates the caller's City by setting its referer code. The reply is deserialized into a
        /// separate City object.
        /// </summary>
        public async Task<Response<City>> GetCityName(City city, CancellationToken ct)
        {
            city.RefererCode = "getcity";
            return await Post<Response<City>>(city, ct);
        }

        public async Task<Response<List<Color>>> GetColors(CancellationToken ct)
        {
            var referer = new Referer();
            referer.RefererCode = "getcolors";
            return await Post<Response<List<Color>>>(referer, ct);
        }
        public async Task<Response<List<Kind>>> GetKinds(CancellationToken ct)
        {
            var referer = new Referer();
            referer.RefererCode = "getmotorcycletypes";
            return await Post<Response<List<Kind>>>(referer, ct);
        }
        public async Task<Response<List<Accessory>>> GetAccessories(CancellationToken ct)
        {
            var referer = new Referer();
            referer.RefererCode = "getaccessories";
            return await Post<Response<List<Accessory>>>(referer, ct);
        }
        /// <summary>
        /// The active argument goes out as "isactive" next to the referer code.
        /// </summary>
        public async Task<Response<List<Brand>>> GetBrands(bool active, CancellationToken ct)
        {
            var referer = new ActiveReferer();
            referer.RefererCode = "getbrands";
            referer.Active = active;
            return await Post<Response<List<Brand>>>(referer, ct);
        }
        /// <summary>
        /// Sends brand and isactive together. A null brand is serialized as a JSON null, not
        /// omitted.
        /// </summary>
        public async Task<Response<List<Model>>> GetModels(bool active, string brand, CancellationToken ct)
        {
            var referer = new BrandReferer();
            referer.RefererCode = "getmodels";
            referer.Brand = brand;
            referer.Active = active;
            return await Post<Response<List<Model>>>(referer, ct);
        }

        /// <summary>
        /// Like every method here that takes a request object, this overwrites that object's
        /// RefererCode, so a reused object needs no reset.
        /// </summary>
        public async Task<Response<AdList>> GetMyAds(MyAds myAds,CancellationToken ct)
        {
            myAds.RefererCode = "getmyads";
            return await Post<Response<AdList>>(myAds, ct);
        }

        /// <summary>
        /// Any bound the caller left alone is posted with the Search constructor's default.
        /// </summary>
        public async Task<Response<AdList>> Search(Search search, CancellationToken ct)
        {
            search.RefererCode = "search";
            return await Post<Response<AdList>>(search, ct);
        }

        public async Task<Response<Ad>> GetAd(int id, CancellationToken ct)
        {
            var referer = new AdReferer();
            referer.RefererCode = "getadbyid";
            referer.Id = id;
            return await Post<Response<Ad>>(referer, ct);
        }

        /// <summary>
        /// The whole Ad object is posted as it stands, under the updatead code.
        /// </summary>
        public async Task<Response<Ad>> Update(Ad ad, CancellationToken ct)
        {
            ad.RefererCode = "updatead";
            return await Post<Response<Ad>>(ad, ct);
        }


        /// <summary>
        /// Returns only the envelope, so the outcome is read from Success and Message.
        /// </summary>
        public async Task<Response> Delete(AdDelete ad, CancellationToken ct)
        {
            ad.RefererCode = "deletead";
            return await Post<Response>(ad, ct);
        }

        public async Task<Response> SortImages(SortAdImages ad, CancellationToken ct)
        {
            ad.RefererCode = "imagesort";
            return await Post<Response>(ad, ct);
        }

        public async Task<Response> DeleteImages(DeleteAdImage ad, CancellationToken ct)
        {
            ad.RefererCode = "imagedelete";
            return await Post<Response>(ad, ct);
        }

        public async Task<Response<List<PaymentType>>> GetPaymentTypes(CancellationToken ct)
        {
            var referer = new Referer();
            referer.RefererCode = "getpaymenttypes";
            return await Post<Response<List<PaymentType>>>(referer, ct);
        }


        /// <summary>
        /// Year, brand and model from the BasicInfoReferer are posted under getmodeldata, and the
        /// reply is read as ModelData.
        /// </summary>
        public async Task<Response<ModelData>> GetBaseMCInfo(BasicInfoReferer basicInfo, CancellationToken ct)
        {
            basicInfo.RefererCode = "getmodeldata";
            return await Post<Response<ModelData>>(basicInfo, ct);
        }


        public async Task<Response<FavoriteList>> GetFavorites(FavoriteReferer referer, CancellationToken ct)
        {
            referer.RefererCode = "getfavorits";
            return await Post<Response<FavoriteList>>(referer, ct);
        }

        public async Task<Response> SendMessage(Message message, CancellationToken ct)
        {
            message.RefererCode = "sendmessage";
            return await Post<Response>(message, ct);
        }


        /// <summary>
        /// Posts the same AdReferer shape as GetAd and differs only in the code. It returns just
        /// the status envelope.
        /// </summary>
        public async Task<Response> AdOpened(int id, CancellationToken ct)
        {
            var referer = new AdReferer();
            referer.RefererCode = "viewonid";
            referer.Id = id;
            return await Post<Response>(referer, ct);
        }

        /// <summary>
        /// Unlike the others, this takes loose arguments and packs them into a
        /// RegistrationIdReferer. The id goes out as the ad id under "id", and registrationId goes
        /// under "regnr".
        /// </summary>
        public async Task<Response<RegistrationData>> GetDataFromRegisterId(int userId, string cKey, int id, string registrationId, CancellationToken ct)
        {
            var referer = new RegistrationIdReferer();
            referer.RefererCode = "regnrdata";
            referer.UserId = userId;
            referer.CKey = cKey;
            referer.RegistrationId = registrationId;
            referer.AdId = id;

            return await Post<Response<RegistrationData>>(referer, ct);
        }

        #endregion

    }
}
