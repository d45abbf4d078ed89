/*
 * Fabricates placeholder model objects and errors so the client can run without a server. Get<T>
 * picks a per-type builder by comparing typeof(T) with known models, and GetList wraps ten such
 * objects. Each builder fills its fields from the random helpers at the bottom, which use Unity's
 * generator, except RandomString, which uses its own System.Random. GetMockError instead reads the
 * mock config to decide, by weighted ranges, whether to return a canned error.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;

namespace Sollevik {

    public class Generator {

        public Generator() {

        }

        /// <summary>
        /// Seeded from the clock when the type loads; only RandomString draws from it.
        /// </summary>
        private static System.Random random = new System.Random((int)DateTime.Now.Ticks);

        public static T Get<T>() {

            // Matching is by exact type, so a subclass of a listed model falls through every
            // branch.
            Type type = typeof(T);
            object model = null;
            if (type == typeof(Session)) {
                model = GetSession();
            } else if (type == typeof(Friend)) {
                model = GetFriend();
            } else if (type == typeof(Delete)) {
                model = GetDelete();
            } else if (type == typeof(User)) {
                model = GetUser();
            } else if (type == typeof(Balance)) {
                model = GetBalance();
            } else if (type == typeof(Product)) {
                model = GetProduct();
            } else if (type == typeof(PushToken)) {
                model = GetPushToken();
            } else if (type == typeof(CurrencyInfo)) {
                model = GetCurrencyInfo();
            } else if (type == typeof(Terms)) {
                model = GetTerms();
            } else if (type == typeof(InheritCode)) {
                model = GetInheritCode();
            } else if (type == typeof(AppProfile)) {
                model = GetAppProfile();
            } else if (type == typeof(UserSNS)) {
                model = GetUserSNS();
            } else if (type == typeof(AgeVerification)) {
                model = GetAgeVerification();
            }

            // For a type not listed above, model stays null, so a reference type comes back as
            // null.
            return (T)model;
        }

        public static ModelList<T> GetList<T>() {

            var list = new List<T>();
            // Each item comes from Get<T>, so for an unlisted type the list holds ten nulls.
            for (int i = 0; i < 10; i++) {
                var item = Get<T>();
                list.Add(item);
            }

            // TotalCount is reported as 20, twice the number of items returned.
            return new ModelList<T>() { List = list.ToArray(), TotalCount = list.Count * 2 };
        }

        #region Get mock error

        #region Get error

        public static Error GetMockError() {
            
            Error e = null;
            var mock = ConfigUtility.GetMock();
            // A missing mock asset, or a config whose IsNull returns true, means no error is
            // simulated.
            if (mock == null || mock.IsNull()) {
                return e;
            }
            
            // The draw falls into consecutive bands [0,Step1), [Step1,Step2) and [Step2,Step3),
            // which map to the codes of ErrorType.Server, Timeout and UserCancel. A draw at or
            // above Step3 yields no error. For example, TotalRate 100 with steps 10, 20 and 30
            // gives each error about a 10% chance, and a draw of 15 returns -1001.
            float random = UnityEngine.Random.Range(0, mock.TotalRate);

            if (random >= 0 && random < mock.Step1) {
                e = new Error(500, "An error occured");
            } else if (random >= mock.Step1 && random < mock.Step2) {
                e = new Error(-1001, "No network");
            } else if (random >= mock.Step2 && random < mock.Step3) {
                e = new Error(123456789, "User cancelled");
            }

            return e;
        }

        #endregion

        #endregion

        #region Get each Model

        public static Session GetSession() {
            var session = new Session()
            {
                SessionId = RandomString(32),
                Guid = RandomId(),
                ExpDate = Now()
            };
            return session;
        }

        public static AppProfile GetAppProfile() {
            // Only Guid, AppId and the nickname suffix vary; the other fields are fixed sample
            // values, and Params starts empty.
            var appprofile = new AppProfile() {
                Guid = RandomId(), 
                AppId = RandomApp(),
                Level = "1",
                Nickname = "NickName_" + RandomString(4),
                Birthday = "1990-11-11",
                Url = "enishappsample://profile/123",
                AvatarUrl = "http://www.sample.com/avatar/123",
                Params = new List<AppProfileModel.Param>()
            };
            return appprofile;
        }

        public static UserSNS GetUserSNS() {
            var usersns = new UserSNS() {
                Guid = RandomId(),
                Nickname = RandomString(5),
                Provider = RandomString(5),
                ExternalUid = RandomId()
            };
            return usersns;
        }

        public static Friend GetFriend() {
            // Apps and Externals start as empty dictionaries rather than null.
            var friend = new Friend()
            {
                Apps = new Dictionary<string, object>(),
                Externals = new Dictionary<string, object>(),
                Guid = RandomId(),
                FriendGuid = RandomId()
            };
            return friend;
        }

        public static User GetUser() {
            var user = new User()
            {
                Guid = RandomId(),
                Nickname = RandomString(10),
                FirstName = RandomString(10),
                LastName = RandomString(10),
                Birthday = RandomDate()
            };
            return user;
        }

        public static PushToken GetPushToken() {
            var pushToken = new PushToken()
            {
                Uiid = RandomString(32),
                Guid = RandomId(),
                Platform = RandomPlatform(),
                Token = RandomString(32),
                InsDate = Now(),
                LastModDate = Now()
            };
            return pushToken;
        }

        public static Delete GetDelete() {
            var delete = new Delete()
            {
                DelDate = Now()
            };
            return delete;
        }

        public static Balance GetBalance() {
            var balance = new Balance()
            {
                Guid = RandomId(),
                AppId = RandomApp(),
                Currency = RandomInteger(10, 1000)
            };
            return balance;
        }

        public static Product GetProduct() {
            var product = new Product()
            {
                ProductId = "product_" + RandomString(8),
                Name = "Product " + RandomString(8),
                Currency = RandomInteger(1, 1000),
                Payment = RandomInteger(1, 1000),
                Type = ProductType.Consumable
            };
            return product;
        }

        public static CurrencyInfo GetCurrencyInfo() {
            // Nests freshly built Currency, Payment and Balance objects, each with independently
            // drawn quantities.
            var currencyInfo = new CurrencyInfo()
            {
                Operation = RandomString(8),
                Currency = GetCurrency(),
                Payment = GetPayment(),
                Balance = GetBalance()
            };
            return currencyInfo;
        }

        public static CurrencyInfoModel.Currency GetCurrency() {
            var currency = new CurrencyInfoModel.Currency()
            {
                FreeQuantity = RandomInteger(1, 1000),
                PaidQuantity = RandomInteger(1, 1000)
            };
            return currency;
        }

        public static CurrencyInfoModel.Payment GetPayment() {
            var payment = new CurrencyInfoModel.Payment()
            {
                FreeQuantity = RandomInteger(1, 1000),
                PaidQuantity = RandomInteger(1, 1000)
            };
            return payment;
        }

        public static Terms GetTerms() {
            var terms = new Terms() { App = true };
            return terms;
        }

        public static InheritCode GetInheritCode() {
            var inheritCode = new InheritCode()
            {
                AppId = RandomApp(),
                Available = true,
                Code = RandomString(8),
                Guid = RandomId()
            };
            return inheritCode;
        }

        public static AgeVerification GetAgeVerification() {
            var ageVerification = new AgeVerification()
            {
                AppId = RandomApp(),
                Birthmonth = "9999-99",
                MonthlyTotalPayment = RandomInteger(1, 1000),
                Platform = RandomPlatform()
            };
            return ageVerification;
        }

        #endregion

        #region Random

        /// <summary>
        /// Each character code is floor(26·r + 65) for r in [0,1), which gives 65 to 90, so output
        /// is uppercase A–Z only. For example, r = 0.5 gives 78, which is 'N'.
        /// </summary>
        public static string RandomString(int length) {

            StringBuilder builder = new StringBuilder();
            char ch;
            for (int i = 0; i < length; i++) {
                ch = Convert.ToChar(Convert.ToInt32(Math.Floor(26 * random.NextDouble() + 65)));
                builder.Append(ch);
            }

            return builder.ToString();
        }

        public static string RandomApp() {
            return "app_" + RandomString(6);
        }

        public static string RandomPlatform() {

            // Unity's integer Range excludes max, so this yields 0 or 1 with equal chance.
            int randomInt = RandomInteger(0, 2);
            if (randomInt == 0) {
                return "ios";
            }

            return "android";
        }

        public static string RandomDate() {
            // Because max is exclusive, years run 2000–2011, months 01–11 and days 01–30, each
            // padded to two digits in the form 20YY/MM/DD. Days are not checked against the month.
            return "20" + RandomIntegerString(0, 12, 2) + "/" + RandomIntegerString(1, 12, 2) + "/" + RandomIntegerString(1, 31, 2);
        }

        public static string RandomDateTime() {
            // For the same reason, hours run 00–22 and minutes 00–58.
            return RandomDate() + " " + RandomIntegerString(0, 23, 2) + ":" + RandomIntegerString(0, 59, 2);
        }

        public static string RandomId() {
            // Ids are decimal strings from 100 to 99999.
            return RandomInteger(100, 100000).ToString();
        }

        public static string RandomIntegerString(int min, int max, int trailingZeroCount) {
            // The third argument is a total width, and the zeros go on the left: 7 with width 2
            // becomes "07", while 123 stays "123".
            return RandomInteger(min, max).ToString().PadLeft(trailingZeroCount, '0');
        }

        public static int RandomInteger(int min, int max) {
            return UnityEngine.Random.Range(min, max);
        }

        public static float RandomFloat(float min, float max) {
            return UnityEngine.Random.Range(min, max);
        }

        public static string RandomUrl() {
            return "http://" + RandomString(10) + ".com";
        }

        #endregion

        #region Date

        public static string Now() {
            // Uses local time on a 24-hour clock with the hour not zero-padded, so nine past nine
            // in the morning ends in 9:09:00.
            return DateTime.Now.ToString("yyyy/MM/dd H:mm:ss");
        }

        #endregion  
    }
}
