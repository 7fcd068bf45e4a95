/*
 * Account and favorite calls. Each one stamps a referer code on the caller's request object and
 * posts it through BaseService.Post. Replies come back as Response, or as Response<User> for
 * login. Instances come only from Current, since the constructor is private.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lib.Entity;
using Lib.Service;
using Newtonsoft.Json;

namespace Lib.Service
{
    class UserService : BaseService
    {
        #region public properties

        /// <summary>
        /// Created on the first read of Current, which runs the private constructor once, and
        /// reused afterward.
        /// </summary>
        private static UserService cInstance;
        public static UserService Current
        {
            get
            {
                if (cInstance == null)
                {
                    cInstance = new UserService();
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
        private UserService()
        {
            EnsureDB();
        }
        #endregion

        #region table methods

        private void EnsureDB()
        {
            
        }

        #endregion

        #endregion


        #region public

        /// <summary>
        /// Returns the user record the server sends back, wrapped in the envelope.
        /// </summary>
        public async Task<Response<User>> Login(Login login, CancellationToken ct)
        {
            login.RefererCode = "login";
            return await Post<Response<User>>(login, ct);
        }

        /// <summary>
        /// Posts the whole User, password included, under the createuser code; the reply carries no
        /// user data.
        /// </summary>
        public async Task<Response> Create(User user, CancellationToken ct)
        {
            user.RefererCode = "createuser";
            return await Post<Response>(user, ct);
        }

        /// <summary>
        /// Only the email and code are sent.
        /// </summary>
        public async Task<Response> ForgotPassword(ForgotPassword forgot, CancellationToken ct)
        {
            forgot.RefererCode = "forgotpassword";
            return await Post<Response>(forgot, ct);
        }


        /// <summary>
        /// AddFavorite and RemoveFavorite post the same FavoriteReferer fields and differ only in
        /// the code. AdService.GetFavorites uses that same shape to list favorites.
        /// </summary>
        public async Task<Response> AddFavorite(FavoriteReferer referer, CancellationToken ct)
        {
            referer.RefererCode = "favoritadd";
            return await Post<Response>(referer, ct);
        }

        public async Task<Response> RemoveFavorite(FavoriteReferer referer, CancellationToken ct)
        {
            referer.RefererCode = "favoritremove";
            return await Post<Response>(referer, ct);
        }

        #endregion

    }
}
