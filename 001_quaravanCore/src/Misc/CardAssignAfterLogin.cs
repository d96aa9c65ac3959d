/*
 * Holds a user paired with a timestamp, plus two shared dictionaries of such entries keyed by
 * string: one global and one per small business uid.
 */
using System;
using System.Collections.Concurrent;
using quaravan.Core.DB;
using quaravan.ToolBox.Cloud;

namespace quaravan.Core.Misc
{
	internal sealed class CardAssignAfterLogin
	{
		private IUser _user;
		private DateTime _dt;
		public static ConcurrentDictionary<String, CardAssignAfterLogin> CardAssignAfterLoginDict = new ConcurrentDictionary<string,CardAssignAfterLogin>();
        public static ConcurrentDictionary<String, ConcurrentDictionary<String, CardAssignAfterLogin>> CardAssignAfterLoginDictSmallBusiness = new ConcurrentDictionary<String, ConcurrentDictionary<String, CardAssignAfterLogin>>();
        /// <summary>
        /// Creates the inner dictionary for one uid, or for every small business in the cloud
        /// startup info when uid is null. TryAdd leaves an existing uid's dictionary and its
        /// entries untouched.
        /// </summary>
        public static void InitSmallBusiness(string uid = null)
        {
            if (uid != null)
            {
                CardAssignAfterLoginDictSmallBusiness.TryAdd(uid, new ConcurrentDictionary<String, CardAssignAfterLogin>());
            }
            else
            {
                foreach (StartupInfoData d in CloudManager.StartupInfo.SmallBusinessDatas)
                {
                    CardAssignAfterLoginDictSmallBusiness.TryAdd(d.Uid, new ConcurrentDictionary<String, CardAssignAfterLogin>());
                }
            }
        }

        public IUser User { get => _user; private set { } }
		public DateTime Dt { get => _dt; private set { } }

		public CardAssignAfterLogin(IUser user, DateTime dt)
		{
			_user = user;
			_dt = dt;
		}
	}
}
