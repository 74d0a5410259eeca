/*
 * Maps asset-library work onto SQL Server stored procedures: creating folders, listing a folder's
 * assets, adding files, hiding, deleting, relabelling, ranking and updating assets. Each public
 * method builds a stored-procedure SqlCommand. It turns the string ids from its DTO into GUID
 * parameters, and lists of ids into small XML documents, then hands the command and a procedure
 * name to CommonDataAccessLayer's FetchData or AddUpdateData. Most methods open their own
 * connection from the shared connection string, attach it before the call and close it in a
 * finally block. Results come back in response DTOs, with rows copied into FileDetailsDTO objects
 * and the helper's return code copied into RCode and RData. Failures inside the try blocks are
 * normally logged through LogHelper and returned as an error response rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Brarolio.Service_DTO;
using Brarolio.Helper;
using System.Xml.Linq;

namespace Brarolio.Service_DataAccessLayer
{
    /// <summary>
    /// Holds no state besides the connection string. Each method creates its own
    /// CommonDataAccessLayer, command and, where used, connection, so successive calls share no
    /// objects.
    /// </summary>
    public class DAMSDataAccessLayer
    {
        #region String Properties
        /// <summary>
        /// Read once per instance, when it is constructed. If no connection string named
        /// GridConnection is configured, the indexer yields null and the ConnectionString access
        /// throws, so creating the class fails rather than any later method.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["GridConnection"].ConnectionString;

        #endregion

        #region FolderOperations
        /// <summary>
        /// This will be used to create a new folder
        /// </summary>
        public FolderResponse<FileDetailsDTO> NewFolderCreation(FileDetailsDTO newFolderDetails)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            FolderResponse<FileDetailsDTO> newFoldeObj = new FolderResponse<FileDetailsDTO>();
            // The connection is opened before the try, so a failure to connect propagates to the
            // caller instead of becoming the "Error Occurred" response. Once it is open, the
            // finally block closes it whatever the outcome.
            SqlConnection connection = new SqlConnection(this.connectionString);
            connection.Open();
            try
            {
                SqlCommand objSqlCommand = new SqlCommand();
                objSqlCommand.Connection = connection;
                objSqlCommand.CommandType = CommandType.StoredProcedure;

                // AssetName, ClientId, TokenID and UserUniqueID are always sent. The four values
                // tested below are added only when non-empty and are otherwise left off the
                // command entirely. Guid.Parse throws on null or malformed id text, which ends in
                // the catch.
                objSqlCommand.Parameters.Add("@assetName", SqlDbType.NVarChar).Value = newFolderDetails.AssetName;
                if (!string.IsNullOrEmpty(newFolderDetails.ParentId))
                {
                    objSqlCommand.Parameters.Add("@parentId", SqlDbType.UniqueIdentifier).Value = Guid.Parse(newFolderDetails.ParentId);
                }
                if (!string.IsNullOrEmpty(newFolderDetails.AssetTypeCode))
                {
                    objSqlCommand.Parameters.Add("@typeCode", SqlDbType.NVarChar).Value = newFolderDetails.AssetTypeCode;
                }
                if (!string.IsNullOrEmpty(newFolderDetails.Thumbnail))
                {
                    objSqlCommand.Parameters.Add("@thumbnailUrl", SqlDbType.NVarChar).Value = newFolderDetails.Thumbnail;
                }
                if (!string.IsNullOrEmpty(newFolderDetails.ContextID))
                {
                    objSqlCommand.Parameters.Add("@contextID", SqlDbType.UniqueIdentifier).Value = Guid.Parse(newFolderDetails.ContextID);
                }
                objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value = Guid.Parse(newFolderDetails.ClientId);
                objSqlCommand.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value = Guid.Parse(newFolderDetails.TokenID);
                objSqlCommand.Parameters.Add("@userUniqueID", SqlDbType.UniqueIdentifier).Value = Guid.Parse(newFolderDetails.UserUniqueID);
                // Output parameter with no input value. It is read back only when the return code
                // says the folder already exists.
                objSqlCommand.Parameters.Add("@existingFolderId", SqlDbType.UniqueIdentifier);
                objSqlCommand.Parameters["@existingFolderId"].Direction = ParameterDirection.Output;
                // Passed by ref. The output parameter is read from objSqlCommand after the call,
                // so it comes from whichever command the variable holds on return.
                ResponseDTO<DataSet> newFolder = objCommonDataAccess.FetchData("dbo.Proc_BOS_FileChest_InsertNewFolder", ref objSqlCommand, true, false);
                newFoldeObj.Message = newFolder.RCode;
                // Case-insensitive substring test on the return code. For example, an RCode of
                // "Folder Exists" lowercases to contain "folder exists", so the existing id is
                // returned and RData stays null. Any other code falls through to reading the new
                // row. A null RCode makes ToLower throw, which ends in the catch.
                if (newFoldeObj.Message.ToLower().Contains("folder exists"))
                {
                    newFoldeObj.ExistingFolderId = objSqlCommand.Parameters["@existingFolderId"].Value.ToString();
                }
                else if (newFolder != null && newFolder.RData != null && newFolder.RData.Tables != null && newFolder.RData.Tables.Count > 0 && newFolder.RData.Tables[0].Rows != null && newFolder.RData.Tables[0].Rows.Count > 0)
                {
                    newFoldeObj.RData = new FileDetailsDTO();
                    // Only the first row of the first table is used, and only its AssetID column.
                    // The other FileDetailsDTO fields keep their defaults.
                    DataRow dr = newFolder.RData.Tables[0].Rows[0];
                    newFoldeObj.RData.AssetId= dr["AssetID"].ToString();
                }

            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // On failure the response carries no data, and Message is overwritten, so a return
                // code copied before the exception is lost.
                newFoldeObj.RData = null;
                newFoldeObj.Message = "Error Occurred";
            }
            finally
            {
                connection.Close();
            }
            return newFoldeObj;
        }

        public ResponseDTO<string> FinishArtistUpload(string workOrderId, string clientId)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            ResponseDTO<string> updateCls = new ResponseDTO<string>();
            SqlConnection connection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            // Opened before the try, so a connection failure is thrown to the caller. After this
            // point the finally block closes it on every path.
            connection.Open();
            objSqlCommand.Connection = connection;
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                // A null or empty clientId is sent as SQL NULL. Otherwise new Guid throws
                // FormatException for malformed text, and the method returns the "error" response.
                if (string.IsNullOrEmpty(clientId))
                {
                    objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                }
                else
                {
                    objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value = new Guid(clientId);
                }
                // AddWithValue infers the SQL type from the .NET value, so the string work order
                // id goes as NVarChar rather than as a GUID type.
                objSqlCommand.Parameters.AddWithValue("@workorderId", workOrderId);
                // The last argument here is true, and afterwards @statusCode is read from the
                // command, although this method never adds that parameter itself. UpdateAssetLabel
                // has the same pairing, while the calls in this class that pass false do not read
                // @statusCode.
                ResponseDTO<int> finishUpload = objCommonDataAccess.AddUpdateData("dbo.Proc_FinishUpload_ForArtist", ref objSqlCommand, true, true);
                updateCls.RData = finishUpload.RCode;
                updateCls.RCode = updateCls.RData;
                // Status comes from the @statusCode parameter, not from finishUpload.Status. A SQL
                // NULL there reads as empty text, which Convert.ToInt32 rejects. That exception,
                // or a missing parameter, ends in the catch with Status 1 and "error" text.
                updateCls.Status = Convert.ToInt32(objSqlCommand.Parameters["@statusCode"].Value.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                updateCls.RCode = "error";
                updateCls.Status = 1;
                updateCls.RData = "error";
            }
            finally
            {
                connection.Close();
            }
            return updateCls;
        }

        #endregion

        #region AssetOperations

        public CustomResponse<List<AssetOfFolderDTO>> FetchAssetsOfFolder(FolderDTO inputParameters)
        {
            CustomResponse<List<AssetOfFolderDTO>> objResponse = new CustomResponse<List<AssetOfFolderDTO>>();
            List<AssetOfFolderDTO> objFolderAssetDetailsList = new List<AssetOfFolderDTO>();
            try
            {

                // No connection is opened or attached here. The command goes to the FetchData
                // overload that takes it without ref.
                SqlCommand objSqlCommand = new SqlCommand();
                objSqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                // A null or empty ParentID or ClientId becomes SQL NULL. A non-empty but malformed
                // value makes new Guid throw, and the caller then gets a null list with Status 1.
                if (string.IsNullOrEmpty(inputParameters.ParentID))
                {
                    objSqlCommand.Parameters.Add("@parentId", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                }
                else
                {
                    objSqlCommand.Parameters.Add("@parentId", System.Data.SqlDbType.UniqueIdentifier).Value = new Guid(inputParameters.ParentID);
                }
                if (string.IsNullOrEmpty(inputParameters.ClientId))
                {
                    objSqlCommand.Parameters.Add("@clientId", System.Data.SqlDbType.UniqueIdentifier).Value =
                     DBNull.Value;
                }
                else
                {
                    objSqlCommand.Parameters.Add("@clientId", System.Data.SqlDbType.UniqueIdentifier).Value =
                     new Guid(inputParameters.ClientId);
                }
                // The user, token and context parameters are always sent as SQL NULL from this
                // method, whatever the DTO holds.
                objSqlCommand.Parameters.Add("@userUniqueId", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                objSqlCommand.Parameters.Add("@tokenId", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                objSqlCommand.Parameters.Add("@contextId", System.Data.SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                // Sort column and direction pass through unchanged as VarChar; this method does no
                // checking of their values.
                objSqlCommand.Parameters.Add("@OrderBy", System.Data.SqlDbType.VarChar).Value = inputParameters.OrderBy;
                objSqlCommand.Parameters.Add("@OrderDirection", System.Data.SqlDbType.VarChar).Value = inputParameters.OrderDirection;
                CommonDataAccessLayer objCommonDataAccessLayer = new CommonDataAccessLayer();
                ResponseDTO<DataSet> fetchAssets = objCommonDataAccessLayer.FetchData("dbo.Proc_BOS_Filechest_FetchAssetsOfFolder", objSqlCommand, true, false);

                // Rows are read only when a data set with at least one table came back. Otherwise
                // the list stays empty, and the response still takes Status and RCode from
                // fetchAssets.
                if (fetchAssets != null && fetchAssets.RData != null && fetchAssets.RData.Tables.Count > 0)
                {
                    DataTable dt = fetchAssets.RData.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // One AssetOfFolderDTO per row, in the row order of the result set.
                        for (int ictr = 0; ictr < dt.Rows.Count; ictr++)
                        {
                            // Text fields call ToString on the cell. A SQL NULL reads as DBNull,
                            // whose ToString is empty, so NULL columns come out as "". IsActive
                            // and IsFolder turn NULL into false, and IsDeleted turns NULL into 0;
                            // other values go through Convert, so a bit value of 1 gives true. A
                            // column missing from the result makes the row indexer throw
                            // ArgumentException, and the whole call fails into the catch.
                            objFolderAssetDetailsList.Add(new AssetOfFolderDTO()
                            {
                                FileDetails = new FileDetailsDTO()
                                {
                                    AssetId = dt.Rows[ictr]["AssetID"] == null ? "" : dt.Rows[ictr]["AssetID"].ToString(),
                                    AssetName = dt.Rows[ictr]["AssetName"] == null ? "" : dt.Rows[ictr]["AssetName"].ToString(),
                                    AssetTypeCode = dt.Rows[ictr]["TypeCode"] == null ? "" : dt.Rows[ictr]["TypeCode"].ToString(),
                                    ContextID = dt.Rows[ictr]["ContextID"] == null ? "" : dt.Rows[ictr]["ContextID"].ToString(),
                                    CreatedBy = dt.Rows[ictr]["CreatedBy"] == null ? "" : dt.Rows[ictr]["CreatedBy"].ToString(),
                                    CreatedOn = dt.Rows[ictr]["CreatedOn"] == null ? "" : dt.Rows[ictr]["CreatedOn"].ToString(),
                                    CustomLogo = dt.Rows[ictr]["CustomLogo"] == null ? "" : dt.Rows[ictr]["CustomLogo"].ToString(),
                                    Description = dt.Rows[ictr]["Description"] == null ? "" : dt.Rows[ictr]["Description"].ToString(),
                                    Displayname = dt.Rows[ictr]["DisplayName"] == null ? "" : dt.Rows[ictr]["DisplayName"].ToString(),
                                    Extension = dt.Rows[ictr]["Extensions"] == null ? "" : dt.Rows[ictr]["Extensions"].ToString(),
                                    ExtensionOld = dt.Rows[ictr]["Extensions_old"] == null ? "" : dt.Rows[ictr]["Extensions_old"].ToString(),
                                    IsActive = dt.Rows[ictr]["IsActive"] != DBNull.Value && Convert.ToBoolean(dt.Rows[ictr]["IsActive"]),
                                    IsShared = dt.Rows[ictr]["IsShared"] == null ? "" : dt.Rows[ictr]["IsShared"].ToString(),
                                    LabelID = dt.Rows[ictr]["LabelID"] == null ? "" : dt.Rows[ictr]["LabelID"].ToString(),
                                    LabelName = dt.Rows[ictr]["LabelName"] == null ? "" : dt.Rows[ictr]["LabelName"].ToString(),
                                    LastModifiedOn = dt.Rows[ictr]["LastModifiedOn"] == null ? "" : dt.Rows[ictr]["LastModifiedOn"].ToString(),
                                    Length = dt.Rows[ictr]["Length"] == null ? "" : dt.Rows[ictr]["Length"].ToString(),
                                    ModifiedBy = dt.Rows[ictr]["ModifiedBy"] == null ? "" : dt.Rows[ictr]["ModifiedBy"].ToString(),
                                    ParentId = dt.Rows[ictr]["ParentID"] == null ? "" : dt.Rows[ictr]["ParentID"].ToString(),
                                    PathToFetch = dt.Rows[ictr]["PathToFetch"] == null ? "" : dt.Rows[ictr]["PathToFetch"].ToString(),
                                    Size = dt.Rows[ictr]["Size"] == null ? "" : dt.Rows[ictr]["Size"].ToString(),
                                    Status = dt.Rows[ictr]["Status"] == null ? "" : dt.Rows[ictr]["Status"].ToString(),
                                    Thumbnail = dt.Rows[ictr]["Thumbnail"] == null ? "" : dt.Rows[ictr]["Thumbnail"].ToString(),
                                    UploadFileId = dt.Rows[ictr]["UploadFileId"] == null ? "" : dt.Rows[ictr]["UploadFileId"].ToString(),
                                    UserUniqueID = dt.Rows[ictr]["UserUniqueID"] == null ? "" : dt.Rows[ictr]["UserUniqueID"].ToString(),
                                    ViewCount = dt.Rows[ictr]["ViewCount"] == null ? "" : dt.Rows[ictr]["ViewCount"].ToString(),
                                    IsCheckin = dt.Rows[ictr]["IsCheckIn"] == null ? "" : dt.Rows[ictr]["IsCheckIn"].ToString(),
                                    IsDeleted = dt.Rows[ictr]["IsDeleted"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[ictr]["IsDeleted"]),
                                    IsFolder = dt.Rows[ictr]["IsFolder"] != DBNull.Value && Convert.ToBoolean(dt.Rows[ictr]["IsFolder"]),
                                }
                            });
                        }
                    }
                }
                // Copied from the helper's response on success, including when no rows came back.
                objResponse.Status = fetchAssets.Status;
                objResponse.RCode = fetchAssets.RCode;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // Set to null so that the error response carries no partial rows.
                objFolderAssetDetailsList = null;
                objResponse.Status = 1;
                objResponse.RCode = "Error";
            }
            // Assigned after the try/catch, so both paths set RData: a list, possibly empty, on
            // success, or null on failure.
            objResponse.RData = objFolderAssetDetailsList;
            return objResponse;
        }

        public CustomResponse<string> PermanentDeleteAsset(AssetIdsDTO inputParameters, string operationType, string updateInformation, Guid? labelId)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            CustomResponse<string> objResponse = new CustomResponse<string>();
            SqlConnection objSqlConnection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            // Opened before the try, so a connect failure reaches the caller. The finally block
            // closes the connection on every later path.
            objSqlConnection.Open();
            objSqlCommand.Connection = objSqlConnection;
            // Stays empty when the id list is empty, and that empty text is what @xml receives. A
            // null AssetIDList throws at the length check instead, giving the exception-text
            // response.
            string result = "";
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                if (inputParameters.AssetIDList.Length > 0)
                {
                    // Builds one element per id; for example, two ids give <AssetIdlist><AssetId
                    // Id="..."/><AssetId Id="..."/></AssetIdlist>. Each id goes through Guid.Parse
                    // first, so one malformed id fails the whole call before anything is sent.
                    XDocument objXmlDocument = new XDocument(new XElement("AssetIdlist", from i in inputParameters.AssetIDList
                                                                                         select new XElement("AssetId", new XAttribute("Id", Guid.Parse(i)))));
                    result = objXmlDocument.ToString();
                }
                objSqlCommand.Parameters.Add("@xml", SqlDbType.Xml).Value = result;
                if (inputParameters.AssetIDList != null && inputParameters.AssetIDList.Length > 0)
                {
                    // The first id of the list is also sent on its own as @assetId. With no ids,
                    // this parameter is left off.
                    objSqlCommand.Parameters.Add("@assetId", SqlDbType.UniqueIdentifier).Value = Guid.Parse(inputParameters.AssetIDList[0]);
                }
                objSqlCommand.Parameters.Add("@opeartionType", SqlDbType.NVarChar).Value = operationType;
                objSqlCommand.Parameters.Add("@updateInformation", SqlDbType.NVarChar).Value = updateInformation;
                // A given label id is sent as a GUID. Otherwise the parameter is still added, with
                // a null value.
                if (labelId != null)
                {
                    objSqlCommand.Parameters.Add("@labelId", SqlDbType.UniqueIdentifier).Value = labelId.Value;
                }
                else
                {
                    objSqlCommand.Parameters.Add("@labelId", SqlDbType.UniqueIdentifier).Value = null;
                }
                objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value = Guid.Parse(inputParameters.ClientId);
                objSqlCommand.Parameters.Add("@userUniqueID", SqlDbType.UniqueIdentifier).Value = Guid.Parse(inputParameters.UserUniqueID);
                objSqlCommand.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value = Guid.Parse(inputParameters.TokenID);
                // RData and RCode both end up holding the helper's return-code text, and Status is
                // copied from the helper's response.
                ResponseDTO<int> updateCls = objCommonDataAccess.AddUpdateData("dbo.Proc_BOS_FileChest_UpdateAsset", ref objSqlCommand, true, false);
                objResponse.RData = updateCls.RCode;
                objResponse.RCode = objResponse.RData;
                objResponse.Status = updateCls.Status;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                objResponse.RCode = "Error";
                objResponse.Status = 1;
                // The error response here carries the exception message and stack trace in RData,
                // joined by a newline, where the other methods use fixed error text.
                objResponse.RData = ex.Message + Environment.NewLine + ex.StackTrace;
            }
            finally
            {
                objSqlConnection.Close();
            }
            return objResponse;
        }
        #endregion

        public ResponseDTO<string> UpdateAssetLabel(string folderId, AssetListDTO assetLabel)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            ResponseDTO<string> updateCls = new ResponseDTO<string>();
            SqlConnection objSqlConnection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            objSqlConnection.Open();
            objSqlCommand.Connection = objSqlConnection;
            string result = "";
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;

                // A null or empty asset list sends an empty string as @assetIDS. Otherwise each
                // entry becomes <WOAssets AssetID="..." Label="..."/> under a root element. A null
                // Label makes the XAttribute constructor throw, as does a malformed AssetId in
                // Guid.Parse, and either gives the "error" response.
                if (assetLabel.assetList != null && assetLabel.assetList.Length > 0)
                {
                    XDocument objXmlDocument = new XDocument(new XElement("root", from i in assetLabel.assetList
                                                                                  select new XElement("WOAssets", new XAttribute("AssetID", Guid.Parse(i.AssetId)), new XAttribute("Label", i.Label))));
                    result = objXmlDocument.ToString();
                }
                objSqlCommand.Parameters.Add("@assetIDS", SqlDbType.Xml).Value = result;
                // folderId is required: null or malformed text makes Guid.Parse throw before the
                // procedure runs.
                objSqlCommand.Parameters.Add("@parentId", SqlDbType.UniqueIdentifier).Value = Guid.Parse(folderId);
                ResponseDTO<int> updatedCls = objCommonDataAccess.AddUpdateData("dbo.Proc_BOS_WorkOrder_AcceptRejectAssets", ref objSqlCommand, true, true);
                updateCls.RData = updatedCls.RCode;
                updateCls.RCode = updateCls.RData;
                // As in FinishArtistUpload, Status is read from the @statusCode parameter after
                // the call, not from the helper's response.
                updateCls.Status = Convert.ToInt32(objSqlCommand.Parameters["@statusCode"].Value.ToString());
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                updateCls.RCode = "error";
                updateCls.Status = 1;
                updateCls.RData = "error";
            }
            finally
            {
                objSqlConnection.Close();
            }
            return updateCls;
        }

        /// <summary>
        /// Takes an array but reads only its first element. Further entries are ignored, and the
        /// returned array holds at most one file.
        /// </summary>
        public ResponseDTO<FileDetailsDTO[]> AddFiles(FileDetailsDTO[] addFileObj)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            ResponseDTO<FileDetailsDTO[]> response = new ResponseDTO<FileDetailsDTO[]>();

            List<FileDetailsDTO> objFolderAssetDetailsList = new List<FileDetailsDTO>();

            try
            {

                // No connection is attached here; the command goes to FetchData without ref, as in
                // FetchAssetsOfFolder.
                SqlCommand objSqlCommand = new SqlCommand();
                objSqlCommand.CommandType = System.Data.CommandType.StoredProcedure;

                // Each optional field is added only when non-empty, so an absent value is left off
                // the command rather than sent as NULL. The id fields among them go through
                // Guid.Parse and throw on malformed text.
                if (!string.IsNullOrEmpty(addFileObj[0].AssetName))
                {
                    objSqlCommand.Parameters.Add("@assetName", System.Data.SqlDbType.NVarChar).Value =
                    addFileObj[0].AssetName;
                }
                if (!string.IsNullOrEmpty(addFileObj[0].Size))
                {
                    objSqlCommand.Parameters.Add("@size", System.Data.SqlDbType.NVarChar).Value =
                   addFileObj[0].Size;
                }
                if (!string.IsNullOrEmpty(addFileObj[0].UploadID))
                {
                    objSqlCommand.Parameters.Add("@uploadId", System.Data.SqlDbType.UniqueIdentifier).Value =
                   Guid.Parse(addFileObj[0].UploadID);
                }
                if (!string.IsNullOrEmpty(addFileObj[0].PathToFetch))
                {
                    objSqlCommand.Parameters.Add("@pathToFetch", System.Data.SqlDbType.NVarChar).Value =
                   addFileObj[0].PathToFetch;
                }
                if (!string.IsNullOrEmpty(addFileObj[0].Length))
                {
                    objSqlCommand.Parameters.Add("@length", System.Data.SqlDbType.NVarChar).Value =
                   addFileObj[0].Length;
                }
                if (!string.IsNullOrEmpty(addFileObj[0].Thumbnail))
                {
                    objSqlCommand.Parameters.Add("@thumbnail", System.Data.SqlDbType.NVarChar).Value =
                   addFileObj[0].Thumbnail;
                }
                if (!string.IsNullOrEmpty(addFileObj[0].Extension))
                {
                    objSqlCommand.Parameters.Add("@extension", System.Data.SqlDbType.NVarChar).Value =
                   addFileObj[0].Extension;
                }
                if (!string.IsNullOrEmpty(addFileObj[0].ParentId))
                {
                    objSqlCommand.Parameters.Add("@parentId", System.Data.SqlDbType.UniqueIdentifier).Value =
                   Guid.Parse(addFileObj[0].ParentId);
                }
                if (!string.IsNullOrEmpty(addFileObj[0].ContextID))
                {
                    objSqlCommand.Parameters.Add("@contextID", System.Data.SqlDbType.UniqueIdentifier).Value =
                   Guid.Parse(addFileObj[0].ContextID);
                }
                if (!string.IsNullOrEmpty(addFileObj[0].UploadFileId))
                {
                    objSqlCommand.Parameters.Add("@uploadFileId", System.Data.SqlDbType.UniqueIdentifier).Value =
                   Guid.Parse(addFileObj[0].UploadFileId);
                }
                // insertType arrives as text and is converted to an int. For example, "2" becomes
                // 2, while non-numeric text throws FormatException and the call returns the error
                // response.
                if (!string.IsNullOrEmpty(addFileObj[0].insertType))
                {
                    objSqlCommand.Parameters.Add("@insertType", System.Data.SqlDbType.Int).Value =
                   Convert.ToInt32(addFileObj[0].insertType);
                }
                // Client, user and token ids are required; a null or malformed one throws in
                // Guid.Parse.
                objSqlCommand.Parameters.Add("@clientId", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(addFileObj[0].ClientId);
                objSqlCommand.Parameters.Add("@userUniqueID", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(addFileObj[0].UserUniqueID);
                objSqlCommand.Parameters.Add("@tokenID", System.Data.SqlDbType.UniqueIdentifier).Value = Guid.Parse(addFileObj[0].TokenID);
                ResponseDTO<DataSet> addFiles = objCommonDataAccess.FetchData("dbo.Proc_BOS_Filechest_InsertNewFiles", objSqlCommand, true, false);
               
                if (addFiles != null && addFiles.RData != null && addFiles.RData.Tables.Count > 0)
                {
                    DataTable dt = addFiles.RData.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        // Only the first row of the first table is mapped. NULL handling matches
                        // FetchAssetsOfFolder: NULL text columns become "", a NULL IsActive or
                        // IsFolder becomes false, and a NULL IsDeleted becomes 0. Fewer columns
                        // are read than there; ContextID and DisplayName, for example, are not
                        // set.
                        objFolderAssetDetailsList.Add(new FileDetailsDTO()
                        {
                            AssetId = dt.Rows[0]["AssetID"] == null ? "" : dt.Rows[0]["AssetID"].ToString(),
                            AssetName = dt.Rows[0]["AssetName"] == null ? "" : dt.Rows[0]["AssetName"].ToString(),
                            AssetTypeCode = dt.Rows[0]["TypeCode"] == null ? "" : dt.Rows[0]["TypeCode"].ToString(),
                            CreatedBy = dt.Rows[0]["CreatedBy"] == null ? "" : dt.Rows[0]["CreatedBy"].ToString(),
                            CreatedOn = dt.Rows[0]["CreatedOn"] == null ? "" : dt.Rows[0]["CreatedOn"].ToString(),
                            CustomLogo = dt.Rows[0]["CustomLogo"] == null ? "" : dt.Rows[0]["CustomLogo"].ToString(),
                            Description = dt.Rows[0]["Description"] == null ? "" : dt.Rows[0]["Description"].ToString(),
                            Extension = dt.Rows[0]["Extensions"] == null ? "" : dt.Rows[0]["Extensions"].ToString(),
                            IsActive = dt.Rows[0]["IsActive"] != DBNull.Value && Convert.ToBoolean(dt.Rows[0]["IsActive"]),
                            IsShared = dt.Rows[0]["IsShared"] == null ? "" : dt.Rows[0]["IsShared"].ToString(),
                            LastModifiedOn = dt.Rows[0]["LastModifiedOn"] == null ? "" : dt.Rows[0]["LastModifiedOn"].ToString(),
                            Length = dt.Rows[0]["Length"] == null ? "" : dt.Rows[0]["Length"].ToString(),
                            ModifiedBy = dt.Rows[0]["ModifiedBy"] == null ? "" : dt.Rows[0]["ModifiedBy"].ToString(),
                            ParentId = dt.Rows[0]["ParentID"] == null ? "" : dt.Rows[0]["ParentID"].ToString(),
                            PathToFetch = dt.Rows[0]["PathToFetch"] == null ? "" : dt.Rows[0]["PathToFetch"].ToString(),
                            Size = dt.Rows[0]["Size"] == null ? "" : dt.Rows[0]["Size"].ToString(),
                            Thumbnail = dt.Rows[0]["Thumbnail"] == null ? "" : dt.Rows[0]["Thumbnail"].ToString(),
                            UploadFileId = dt.Rows[0]["UploadFileId"] == null ? "" : dt.Rows[0]["UploadFileId"].ToString(),
                            IsCheckin = dt.Rows[0]["IsCheckIn"] == null ? "" : dt.Rows[0]["IsCheckIn"].ToString(),
                            IsDeleted = dt.Rows[0]["IsDeleted"] == DBNull.Value ? 0 : Convert.ToInt32(dt.Rows[0]["IsDeleted"]),
                            IsFolder = dt.Rows[0]["IsFolder"] != DBNull.Value && Convert.ToBoolean(dt.Rows[0]["IsFolder"]),
                        });

                    }
                }
                // Success is reported whatever came back. With no rows, RData is an empty array,
                // Message is "success" and Status is 0. RCode is left unset on this path.
                response.RData = objFolderAssetDetailsList.ToArray();
                response.Message = "success";
                response.Status = 0;

            }
            catch (Exception ex)
            {

                // Writes a timestamped line naming the first file's AssetName and UploadID before
                // the exception itself is logged.
                LogHelper.WriteErrorLog(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + " : Add File Failed " + addFileObj[0].AssetName + " UploadId" + addFileObj[0].UploadID);
                LogHelper.WriteErrorLog(ex);
                response.RCode = "Error";
                response.Status = 1;
                response.RData = null;

            }
            return response;
        }

        public ResponseDTO<string> ShowHideAsset(HideAssetDTO inputParameters, string operation)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();

            ResponseDTO<string> showAssetCls = new ResponseDTO<string>();
            SqlConnection objSqlConnection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            objSqlConnection.Open();
            objSqlCommand.Connection = objSqlConnection;
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                // Every id is parsed and wrapped as <AssetId Id="..."/> under AssetIdlist. There
                // is no empty-list check here, so an empty list sends a root element with no
                // children, and a null list throws into the catch.
                XDocument objXmlDocument = new XDocument(new XElement("AssetIdlist", from i in inputParameters.AssetIDList select new XElement("AssetId", new XAttribute("Id", Guid.Parse(i)))));

                string result = objXmlDocument.ToString();
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                objSqlCommand.Parameters.Add("@xml", SqlDbType.Xml).Value = result;
                // @assetId is always SQL NULL and the operation type is a fixed code, so the asset
                // ids reach the procedure only through @xml. The caller's operation text goes in
                // as @updateInformation.
                objSqlCommand.Parameters.Add("@assetId", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                objSqlCommand.Parameters.Add("@opeartionType", SqlDbType.NVarChar).Value = "ACTDECT";
                objSqlCommand.Parameters.Add("@updateInformation", SqlDbType.NVarChar).Value = operation;
                objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.ClientId);
                objSqlCommand.Parameters.Add("@userUniqueID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.UserUniqueID);
                objSqlCommand.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.TokenID);
                // This procedure is shared with PermanentDeleteAsset, UpdateThumbnail and
                // UpdateAsset; each call sends its own @opeartionType value.
                ResponseDTO<int> updateCls = objCommonDataAccess.AddUpdateData("dbo.Proc_BOS_FileChest_UpdateAsset", ref objSqlCommand, true, false);
                // The helper's return code is copied into RData, Message and RCode. Status is not
                // set on success; only the catch sets it, to 1.
                showAssetCls.RData = updateCls.RCode;
                showAssetCls.Message = showAssetCls.RData;
                showAssetCls.RCode = showAssetCls.RData;
            }
            catch (Exception ex)
            {

                LogHelper.WriteErrorLog(ex);
                showAssetCls.RCode = "error";
                showAssetCls.Status = 1;
                showAssetCls.RData = "error";
            }
            finally
            {
                objSqlConnection.Close();
            }

            return showAssetCls;
        }

        public ResponseDTO<string> UpdateThumbnail(UpdateThumbnailDTO inputParameters, string operation)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            ResponseDTO<string> updateCls = new ResponseDTO<string>();
            SqlConnection objSqlConnection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            objSqlConnection.Open();
            objSqlCommand.Connection = objSqlConnection;
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                // Works on a single asset. The parsed AssetID is sent together with the caller's
                // operation code and the DTO's UpdateInformation text.
                objSqlCommand.Parameters.Add("@assetId", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.AssetID);
                objSqlCommand.Parameters.Add("@opeartionType", SqlDbType.NVarChar).Value = operation;
                objSqlCommand.Parameters.Add("@updateInformation", SqlDbType.NVarChar).Value = inputParameters.UpdateInformation;
                objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.ClientId);
                objSqlCommand.Parameters.Add("@userUniqueID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.UserUniqueID);
                objSqlCommand.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.TokenID);
                ResponseDTO<int> updatedCls = objCommonDataAccess.AddUpdateData("dbo.Proc_BOS_FileChest_UpdateAsset", ref objSqlCommand, true, false);
                updateCls.RData = updatedCls.RCode;
                updateCls.RCode = updateCls.RData;
                // Runs on every successful call. It wraps the asset id and update text, joined by
                // "--", in a new Exception and passes that to the error log.
                LogHelper.WriteErrorLog(new Exception(inputParameters.AssetID + "--" + inputParameters.UpdateInformation));
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                updateCls.RCode = "error";
                updateCls.Status = 1;
                updateCls.RData = "error";
            }
            finally
            {
                objSqlConnection.Close();
            }
            return updateCls;
        }

        public ResponseDTO<string> UpdateAssetRanking(AssetListDTO assetRankObj)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            ResponseDTO<string> updateCls = new ResponseDTO<string>();
            SqlConnection objSqlConnection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            objSqlConnection.Open();
            objSqlCommand.Connection = objSqlConnection;
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                // Each entry becomes <AssetInfo Id="..." Rank="..."/>. Rank goes through
                // Convert.ToInt32 before it is written, so the attribute holds a whole number;
                // text such as "3" gives 3, and non-numeric text throws into the catch. With no
                // empty-list check, an empty list sends an AssetIdlist element with no children,
                // and a null list throws.
                XDocument objXmlDocument = new XDocument(new XElement("AssetIdlist",
                   from i in assetRankObj.assetList
                   select new XElement("AssetInfo", new XAttribute("Id", Guid.Parse(i.AssetId)), new XAttribute("Rank", Convert.ToInt32(i.Rank)))));
                string result = objXmlDocument.ToString();
                objSqlCommand.Parameters.Add("@xml", SqlDbType.Xml).Value = result;
                objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(assetRankObj.ClientId);
                objSqlCommand.Parameters.Add("@userUniqueID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(assetRankObj.UserUniqueId);
                objSqlCommand.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(assetRankObj.TokenId);
                ResponseDTO<int> updateAssetCls = objCommonDataAccess.AddUpdateData("dbo.Proc_BOS_FileChest_UpdateAssetRanking", ref objSqlCommand, true, false);
                updateCls.RData = updateAssetCls.RCode;
                // Message, RData and RCode all get the helper's return code; Status is set only on
                // failure.
                updateCls.Message = updateCls.RData;
                updateCls.RCode = updateCls.RData;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // Logs the stack trace a second time, as the message of a new Exception, after the
                // original exception.
                LogHelper.WriteErrorLog(new Exception(ex.StackTrace));
                updateCls.RCode = "error";
                updateCls.Status = 1;
                updateCls.RData = "error";
            }
            finally
            {
                objSqlConnection.Close();
            }
            return updateCls;
        }

        public ResponseDTO<string> UpdateAsset(UpdateThumbnailDTO inputParameters)
        {
            CommonDataAccessLayer objCommonDataAccess = new CommonDataAccessLayer();
            ResponseDTO<string> updateCls = new ResponseDTO<string>();
            SqlConnection objSqlConnection = new SqlConnection(this.connectionString);
            SqlCommand objSqlCommand = new SqlCommand();
            objSqlConnection.Open();
            objSqlCommand.Connection = objSqlConnection;
            try
            {
                objSqlCommand.CommandType = CommandType.StoredProcedure;
                // The operation code comes from the DTO here, where UpdateThumbnail takes it as an
                // argument. No @updateInformation parameter is sent, only the code, the asset id
                // and the three caller ids.
                objSqlCommand.Parameters.Add("@opeartionType", SqlDbType.NVarChar).Value =
                inputParameters.Operation;
                objSqlCommand.Parameters.Add("@assetId", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.AssetID);
                objSqlCommand.Parameters.Add("@clientId", SqlDbType.UniqueIdentifier).Value =
               Guid.Parse(inputParameters.ClientId);
                objSqlCommand.Parameters.Add("@userUniqueID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.UserUniqueID);
                objSqlCommand.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value =
                Guid.Parse(inputParameters.TokenID);
                ResponseDTO<int> updatedCls = objCommonDataAccess.AddUpdateData("dbo.Proc_BOS_FileChest_UpdateAsset", ref objSqlCommand, true, false);
                // RData and RCode take the helper's return code; Status is left untouched on
                // success.
                updateCls.RData = updatedCls.RCode;
                updateCls.RCode = updateCls.RData;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                LogHelper.WriteErrorLog(new Exception(ex.StackTrace));
                updateCls.RCode = "error";
                updateCls.Status = 1;
                updateCls.RData = "error";
            }
            finally
            {
                objSqlConnection.Close();
            }
            return updateCls;
        }
    }
}
