/*
 * Gives the document import side the current user id as a plain string, blocking on the user
 * adapter's task until the id arrives.
 */
using ZentaNor.Client.Common.Contracts.Interfaces;
using ZentaNor.DocumentImport.Contracts.Interfaces;

namespace ZentaNor.Client.DocumentImport
{
    public class UserInfoProvider : IUserInfoProvider
    {
        private readonly IUserAdapter userAdapter;

        public UserInfoProvider(IUserAdapter userAdapter)
        {
            this.userAdapter = userAdapter;
        }

        public string GetCurrentUserId()
        {
            return userAdapter
                .GetCurrentUserId()
                .Result;
        }
    }
}
