/*
 * Holds the names of stored procedures in the dbo schema as public static string fields, one field
 * for each of nine procedures.
 */
namespace Brarolio.Service_DataAccessLayer
{
    /// <summary>
    /// Purpose:To store all Procedure Names
    /// </summary>
    public static class StoreProcedures
    {
        /// <summary>
        /// What has to match the database is the string value, not the field name, so renaming a
        /// field leaves the procedure call unchanged.
        /// </summary>
        public static string PROC_BOS_AUTH_VALIDATE_USER_CREDENTAILS_NEW = "dbo.Proc_BOS_Auth_ValidateUserCredentails_New";
        public static string PROC_BOS_USER_UPDATE_LOGIN_DETAILS =  "dbo.Proc_BOS_User_UpdateLoginDetails";
        public static string PROC_BOS_USER_ADD_RECORD =  "dbo.Proc_BOS_User_AddRecord";
        /// <summary>
        /// The Proc_Grid and Proc_BOS prefixes are part of each procedure's name, and both groups
        /// sit in the same dbo schema.
        /// </summary>
        public static string PROC_GRID_ARTISTFIRM_ASSOCIATE_USER =  "dbo.Proc_Grid_ArtistFirm_AssociateUser";
        public static string PROC_BOS_AUTH_VALIDATE_TOKEN = "dbo.Proc_BOS_Auth_ValidateToken";
        public static string PROC_BOS_FETCH_EMAIL_TEMPLATE = "dbo.Proc_BOS_FetchEmailTemplate";
        public static string PROC_GRID_USER_FETCH_USER_INFORMATION_BY_EMAIL = "dbo.Proc_Grid_User_FetchUserInformationByEmail";
        public static string PROC_BOS_USER_CHANGE_STATUS = "dbo.Proc_BOS_User_ChangeStatus";
        public static string PROC_BOS_FETCH_USER_TYPES = "dbo.Proc_BOS_FetchUserTypes";

    }

}
