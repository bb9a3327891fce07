using System;
using System.Data;
using ExternalAccountancy.Dao;

namespace ExternalAccountancy.Utils
{
    /// <summary>
    /// The user logged in to the program.
    /// </summary>
    public static class LogUser
    {
        public static int Id { get; set; }
        public static string Name { get; set; }
        public static UserSettings UserSettings { get; set; } = new UserSettings();
        /// <summary>
        /// Rows of DaoUser.GetUserPermissions: ID_KONTEKSTU, UPRAWNIENIE, UPR_ROLI (1 granted by a
        /// role), UPR_UZYTKOWNIKA (1 granted, 2 denied to the user, 0 as the roles say).
        /// </summary>
        public static DataTable Permissions { get; set; }

        public static void Load(int id, string name)
        {
            Id = id;
            Name = name;
            Permissions = new DaoUser().GetUserPermissions(null, id, null);
            UserSettings = UserSettings.Load();
        }

        public static bool TestPermission(PermissionContexts context, PermissionNames name)
        {
            if (Permissions == null)
                return false;
            foreach (DataRow row in Permissions.Rows)
            {
                if (Convert.ToInt32(row["ID_KONTEKSTU"]) == (int)context && Convert.ToString(row["UPRAWNIENIE"]) == name.ToString())
                {
                    int user = Convert.ToInt32(row["UPR_UZYTKOWNIKA"]);
                    return user == 1 || (user == 0 && Convert.ToInt32(row["UPR_ROLI"]) == 1);
                }
            }
            return false;
        }
    }
}
