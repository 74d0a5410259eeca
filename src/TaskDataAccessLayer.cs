/*
 * Runs stored procedures for work-order tasks: listing completed work orders, claiming and
 * unclaiming a task, updating a task's status and submitting work to QC. Each method builds a
 * SqlCommand with typed parameters and hands it to CommonDataAccessLayer. Reads go through
 * FetchData and writes through AddUpdateData, and each method copies RData, Status and RCode from
 * the ResponseDTO it gets back. Exceptions inside each try become a response with Status 1 and the
 * text "Error". UpdateStatus and SubmitToQC open their own "GridConnection" connection, attach it
 * to the command and close it in finally, while the other methods set no connection on the
 * command.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using Brarolio.Service_DTO;

namespace Brarolio.Service_DataAccessLayer
{
    /// <summary>
    /// Has no fields, and every method creates a new CommonDataAccessLayer and SqlCommand, so calls
    /// share no state.
    /// </summary>
    public class TaskDataAccessLayer
    {

        /// <summary>
        /// used to fetch all completed workorders for editors
        /// </summary>
        public ResponseDTO<List<TaskDTO>> FetchAllCompletedWorkOrdersForEditors(string searchQuery, string tokenID, string editorID, TaskSearchDTO taskSearchObj)
        {
            // The list starts empty, so a call that finds no rows returns an empty list, never
            // null.
            ResponseDTO<List<TaskDTO>> objResponseDTO = new ResponseDTO<List<TaskDTO>>();
            CommonDataAccessLayer objCommonDataAccessLayer = new CommonDataAccessLayer();
            List<TaskDTO> lstTaskObj = new List<TaskDTO>();
            try
            {
                // No command text or connection is set here; the procedure name and this command
                // are passed together to FetchData.
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // Sets a 70-second timeout on the command, longer than the SqlCommand default of
                // 30 seconds.
                sqlCommand.CommandTimeout = 70;
                sqlCommand.Parameters.Add("@searchQuery", SqlDbType.VarChar).Value = searchQuery;
                // A null or empty SearchType goes to the procedure as SQL NULL. A null
                // taskSearchObj throws here, and the catch below turns that into the error
                // response.
                if (string.IsNullOrEmpty(taskSearchObj.SearchType))
                {
                    sqlCommand.Parameters.Add("@searchType", SqlDbType.VarChar).Value = System.DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@searchType", SqlDbType.VarChar).Value = taskSearchObj.SearchType;
                }
                // These values are not mapped to DBNull, and a parameter whose Value is a C# null
                // is left out of the call by SqlClient. The dates are sent as VarChar text, so
                // this method does no date parsing or formatting.
                sqlCommand.Parameters.Add("@searchInput", SqlDbType.VarChar).Value = taskSearchObj.SearchInput;
                sqlCommand.Parameters.Add("@startDate", SqlDbType.VarChar).Value = taskSearchObj.StartDate;
                sqlCommand.Parameters.Add("@endDate", SqlDbType.VarChar).Value = taskSearchObj.EndDate;
                // An empty editorID means no editor filter (NULL). Any other text must be a GUID,
                // because new Guid("abc") throws FormatException and ends in the catch with Status
                // 1.
                if (string.IsNullOrEmpty(editorID))
                {
                    sqlCommand.Parameters.Add("@editorID", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@editorID", SqlDbType.UniqueIdentifier).Value = new Guid(editorID);
                }
                sqlCommand.Parameters.Add("@pageSize", SqlDbType.Int).Value = taskSearchObj.Pagesize;
                sqlCommand.Parameters.Add("@pageNumber", SqlDbType.Int).Value = taskSearchObj.PageNumber;
                // The sort order is always sent as NULL, so the caller has no say in ordering.
                sqlCommand.Parameters.Add("@orderby", SqlDbType.VarChar).Value = System.DBNull.Value;
                ResponseDTO<DataSet> ds = objCommonDataAccessLayer.FetchData("dbo.Proc_Editors_FetchAllCompletedWorkOrders", sqlCommand, true, false);
                if (ds != null && ds.RData != null && ds.RData.Tables.Count > 0)
                {
                    // Only the first table of the returned DataSet is mapped, and any further
                    // tables are ignored.
                    DataTable dt = ds.RData.Tables[0];
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // Each column is copied as text. The DataRow indexer returns
                            // DBNull.Value for SQL NULL, and its ToString() gives "", so NULL
                            // columns become "" as well. A column missing from the result throws
                            // ArgumentException, which ends in the catch. AgentName is read from
                            // the column named AgenName. Values convert through ToString(), so a
                            // decimal price of 125.50 becomes "125.50" and date columns use the
                            // current culture's format.
                            lstTaskObj.Add(new TaskDTO()
                            {
                                BrokerageFirmName = dt.Rows[i]["BrokerageFirmName"] == null ? "" : dt.Rows[i]["BrokerageFirmName"].ToString(),
                                ArtistName = dt.Rows[i]["ArtistName"] == null ? "" : dt.Rows[i]["ArtistName"].ToString(),
                                ArtistID = dt.Rows[i]["ArtistID"] == null ? "" : dt.Rows[i]["ArtistID"].ToString(),
                                AgentName = dt.Rows[i]["AgenName"] == null ? "" : dt.Rows[i]["AgenName"].ToString(),
                                AgentID = dt.Rows[i]["AgentID"] == null ? "" : dt.Rows[i]["AgentID"].ToString(),
                                AgentEmailAddress = dt.Rows[i]["AgentEmailAddress"] == null ? "" : dt.Rows[i]["AgentEmailAddress"].ToString(),
                                WorkOrderTitle = dt.Rows[i]["WorkOrderTitle"] == null ? "" : dt.Rows[i]["WorkOrderTitle"].ToString(),
                                WorkOrderStatus = dt.Rows[i]["WorkOrderStatus"] == null ? "" : dt.Rows[i]["WorkOrderStatus"].ToString(),
                                WorkOrderPrice = dt.Rows[i]["WorkOrderPrice"] == null ? "" : dt.Rows[i]["WorkOrderPrice"].ToString(),
                                WorkOrderName = dt.Rows[i]["WorkOrderName"] == null ? "" : dt.Rows[i]["WorkOrderName"].ToString(),
                                WorkOrderIdentity = dt.Rows[i]["WorkOrderIdentity"] == null ? "" : dt.Rows[i]["WorkOrderIdentity"].ToString(),
                                WorkOrderID = dt.Rows[i]["WorkOrderID"] == null ? "" : dt.Rows[i]["WorkOrderID"].ToString(),
                                TaskID = dt.Rows[i]["TaskID"] == null ? "" : dt.Rows[i]["TaskID"].ToString(),
                                QCUsername = dt.Rows[i]["QCUsername"] == null ? "" : dt.Rows[i]["QCUsername"].ToString(),
                                QCUserID = dt.Rows[i]["QCUserID"] == null ? "" : dt.Rows[i]["QCUserID"].ToString(),
                                QCStatus = dt.Rows[i]["QCStatus"] == null ? "" : dt.Rows[i]["QCStatus"].ToString(),
                                QCStartDateTime = dt.Rows[i]["QCStartDateTime"] == null ? "" : dt.Rows[i]["QCStartDateTime"].ToString(),
                                QCEndDateTime = dt.Rows[i]["QCEndDateTime"] == null ? "" : dt.Rows[i]["QCEndDateTime"].ToString(),
                                QCAssignedDateTime = dt.Rows[i]["QCAssignedDateTime"] == null ? "" : dt.Rows[i]["QCAssignedDateTime"].ToString(),
                                QCAssignedBy = dt.Rows[i]["QCAssignedBy"] == null ? "" : dt.Rows[i]["QCAssignedBy"].ToString(),
                                PropertyAliasName = dt.Rows[i]["PropertyAliasName"] == null ? "" : dt.Rows[i]["PropertyAliasName"].ToString(),
                                ProductTypeID = dt.Rows[i]["ProductTypeID"] == null ? "" : dt.Rows[i]["ProductTypeID"].ToString(),
                                OrderCreatedDate = dt.Rows[i]["OrderCreatedDate"] == null ? "" : dt.Rows[i]["OrderCreatedDate"].ToString(),
                                FolderID = dt.Rows[i]["FolderID"] == null ? "" : dt.Rows[i]["FolderID"].ToString(),
                                EditorStartDateTime = dt.Rows[i]["EditorStartDateTime"] == null ? "" : dt.Rows[i]["EditorStartDateTime"].ToString(),
                                EditorName = dt.Rows[i]["EditorName"] == null ? "" : dt.Rows[i]["EditorName"].ToString(),
                                EditorID = dt.Rows[i]["EditorID"] == null ? "" : dt.Rows[i]["EditorID"].ToString(),
                                EditorEndDateTime = dt.Rows[i]["EditorEndDateTime"] == null ? "" : dt.Rows[i]["EditorEndDateTime"].ToString(),
                                EditorAssignedDateTime = dt.Rows[i]["EditorAssignedDateTime"] == null ? "" : dt.Rows[i]["EditorAssignedDateTime"].ToString(),
                                EditorAssignedBy = dt.Rows[i]["EditorAssignedBy"] == null ? "" : dt.Rows[i]["EditorAssignedBy"].ToString(),
                                EditingStatus = dt.Rows[i]["EditingStatus"] == null ? "" : dt.Rows[i]["EditingStatus"].ToString(),
                                CSNotes = dt.Rows[i]["CSNotes"] == null ? "" : dt.Rows[i]["CSNotes"].ToString(),
                                EditorNotes = dt.Rows[i]["EditorNotes"] == null ? "" : dt.Rows[i]["EditorNotes"].ToString(),
                                QCNotes = dt.Rows[i]["QCNotes"] == null ? "" : dt.Rows[i]["QCNotes"].ToString(),
                                NoteToArtist = dt.Rows[i]["NoteToArtist"] == null ? "" : dt.Rows[i]["NoteToArtist"].ToString(),
                                NoteToEditor = dt.Rows[i]["NoteToEditor"] == null ? "" : dt.Rows[i]["NoteToEditor"].ToString(),
                                GeneralNotes = dt.Rows[i]["GeneralNotes"] == null ? "" : dt.Rows[i]["GeneralNotes"].ToString(),
                                IsPhotoAvailable = dt.Rows[i]["IsPhotoAvailable"] == null ? "" : dt.Rows[i]["IsPhotoAvailable"].ToString(),
                                PathToFetch = dt.Rows[i]["PathToFetch"] == null ? "" : dt.Rows[i]["PathToFetch"].ToString()
                            });
                        }
                    }
                }
                // Status and RCode come from the FetchData response even when no rows were mapped.
                objResponseDTO.RData = lstTaskObj;
                objResponseDTO.Status = ds.Status;
                objResponseDTO.RCode = ds.RCode;
            }
            catch (Exception)
            {
                // Unlike the write methods below, this catch discards the exception details and
                // returns an empty list with RCode "Error".
                objResponseDTO.Status = 1;
                objResponseDTO.RData = new List<TaskDTO>();
                objResponseDTO.RCode = "Error";
            }
            return objResponseDTO;
        }

        /// <summary>
        /// Used to fetch all completed workorders for QC's
        /// </summary>
        public ResponseDTO<List<TaskDTO>> FetchAllCompletedWorkOrdersForQCs(string searchQuery, string tokenID, string qcID, TaskSearchDTO taskSearchObj)
        {
            // Reuses the editor query, so the QC user's id travels in the @editorID parameter. An
            // empty qcID therefore removes the filter in the same way.
            return FetchAllCompletedWorkOrdersForEditors(searchQuery, tokenID, qcID, taskSearchObj);
        }

        /// <summary>
        /// Claiming workorder by editors/qc's
        /// </summary>
        public ResponseDTO<string> ClaimTask(TaskDetailsDTO taskDetails, string TokenId)
        {
            CommonDataAccessLayer objCommonDataAccessLayer = new CommonDataAccessLayer();
            ResponseDTO<string> objResponseDTO = new ResponseDTO<string>();
            try
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // The editor procedure is the default, and it is replaced by the QC procedure when
                // no EditorID is supplied.
                string procedureName = "dbo.Proc_Editors_ClaimWorkOrder";
                sqlCommand.Parameters.Add("@taskID", SqlDbType.VarChar).Value = taskDetails.TaskID;
                // A non-empty EditorID selects the editor claim, and only otherwise are the QC
                // fields read. When both are set, the QC fields are ignored.
                if (!string.IsNullOrEmpty(taskDetails.EditorID))
                {
                    if (string.IsNullOrEmpty(taskDetails.EditorID))
                    {
                        sqlCommand.Parameters.Add("@editorID", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
                    }
                    else
                    {
                        sqlCommand.Parameters.Add("@editorID", SqlDbType.UniqueIdentifier).Value = new Guid(taskDetails.EditorID);
                    }
                    if (string.IsNullOrEmpty(taskDetails.EditorName))
                    {
                        sqlCommand.Parameters.Add("@editorName", SqlDbType.VarChar).Value = System.DBNull.Value;
                    }
                    else
                    {
                        sqlCommand.Parameters.Add("@editorName", SqlDbType.VarChar).Value = taskDetails.EditorName;
                    }
                    // The editor start, end and assignment fields are always sent as NULL from
                    // this method.
                    sqlCommand.Parameters.Add("@editorStartDatetime", SqlDbType.DateTimeOffset).Value = System.DBNull.Value;
                    sqlCommand.Parameters.Add("@editorEndDatetime", SqlDbType.DateTimeOffset).Value = System.DBNull.Value;
                    sqlCommand.Parameters.Add("@editorAssignedBy", SqlDbType.VarChar).Value = System.DBNull.Value;
                    sqlCommand.Parameters.Add("@editorAssignedDateTime", SqlDbType.DateTimeOffset).Value = System.DBNull.Value;
                }
                else
                {
                    // In the QC branch, QCUserID must be empty (NULL) or GUID text, and an empty
                    // QCUsername is sent as NULL.
                    procedureName = "dbo.Proc_Grid_QC_ClaimWorkOrder";
                    if (string.IsNullOrEmpty(taskDetails.QCUserID))
                    {
                        sqlCommand.Parameters.Add("@qcID", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
                    }
                    else
                    {
                        sqlCommand.Parameters.Add("@qcID", SqlDbType.UniqueIdentifier).Value = new Guid(taskDetails.QCUserID);
                    }
                    if (string.IsNullOrEmpty(taskDetails.QCUsername))
                    {
                        sqlCommand.Parameters.Add("@qcUserName", SqlDbType.VarChar).Value = System.DBNull.Value;
                    }
                    else
                    {
                        sqlCommand.Parameters.Add("@qcUserName", SqlDbType.VarChar).Value = taskDetails.QCUsername;
                    }


                }
                // The integer result comes back as text, so a result of 1 is returned as "1".
                ResponseDTO<int> taskResult = objCommonDataAccessLayer.AddUpdateData(procedureName, sqlCommand, true, true);
                objResponseDTO.RData = taskResult.RData.ToString();
                objResponseDTO.RCode = taskResult.RCode;
                objResponseDTO.Status = taskResult.Status;
            }
            catch (Exception ex)
            {
                // On failure, RCode carries the exception message and stack trace and RData is
                // "Error". Callers must check Status to tell this apart from a normal result.
                objResponseDTO.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                objResponseDTO.Status = 1;
                objResponseDTO.RData = "Error";
            }
            return objResponseDTO;
        }

        /// <summary>
        /// Method used to unclaim/unassign workorder
        /// </summary>
        public ResponseDTO<string> UnClaimTask(TaskDetailsDTO taskDetails, string TokenId)
        {
            CommonDataAccessLayer objCommonDataAccessLayer = new CommonDataAccessLayer();
            ResponseDTO<string> objResponseDTO = new ResponseDTO<string>();
            try
            {
                SqlCommand sqlCommand = new SqlCommand();
                sqlCommand.CommandType = CommandType.StoredProcedure;

                // Only the task and editor ids are sent, and there is no QC branch. An empty
                // EditorID goes as NULL, and non-GUID text throws into the catch.
                sqlCommand.Parameters.Add("@taskID", SqlDbType.VarChar).Value = taskDetails.TaskID;
                if (string.IsNullOrEmpty(taskDetails.EditorID))
                {
                    sqlCommand.Parameters.Add("@editorID", SqlDbType.UniqueIdentifier).Value = System.DBNull.Value;
                }
                else
                {
                    sqlCommand.Parameters.Add("@editorID", SqlDbType.UniqueIdentifier).Value = new Guid(taskDetails.EditorID);
                }
                // Passes false as the last flag, where ClaimTask passes true.
                ResponseDTO<int> taskResult = objCommonDataAccessLayer.AddUpdateData("dbo.Proc_Editors_UnClaimWorkOrder", sqlCommand, true, false);
                objResponseDTO.RData = taskResult.RData.ToString();
                objResponseDTO.RCode = taskResult.RCode;
                objResponseDTO.Status = taskResult.Status;
            }
            catch (Exception ex)
            {
                objResponseDTO.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                objResponseDTO.Status = 1;
                objResponseDTO.RData = "Error";
            }
            return objResponseDTO;

        }

        /// <summary>
        /// Used to update workorder status 
        /// </summary>
        public ResponseDTO<string> UpdateStatus(string userId, string taskId, string TokenId)
        {
            CommonDataAccessLayer objCommonDataAccessLayer = new CommonDataAccessLayer();
            ResponseDTO<string> objResponseDTO = new ResponseDTO<string>();
            SqlCommand sqlCommand = new SqlCommand();
            // The connection is opened before the try. An error while opening it, including a
            // missing "GridConnection" entry, goes to the caller instead of becoming a Status 1
            // response.
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["GridConnection"].ToString());
            conn.Open();
            sqlCommand.Connection = conn;
            try
            {
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // userId must be GUID text, and taskId must parse as an integer, for example "42"
                // to 42. Convert.ToInt32 returns 0 for a null string and throws FormatException
                // for "abc", which ends in the catch.
                sqlCommand.Parameters.Add("@userId", SqlDbType.UniqueIdentifier).Value = new Guid(userId);
                sqlCommand.Parameters.Add("@taskId", SqlDbType.Int).Value = Convert.ToInt32(taskId);
                // The command is passed by ref and read again afterwards. This method never adds
                // @returnMessage itself, so the next line depends on the command holding that
                // parameter once AddUpdateData returns.
                ResponseDTO<int> taskResult = objCommonDataAccessLayer.AddUpdateData("dbo.Proc_WorkOrderTasks_UpdateStatus", ref sqlCommand, true, true);
                // Here RData is the procedure's message text, not the numeric result returned by
                // the other write methods.
                objResponseDTO.RData = sqlCommand.Parameters["@returnMessage"].Value.ToString();
                objResponseDTO.RCode = taskResult.RCode;
                objResponseDTO.Status = taskResult.Status;
            }
            catch (Exception ex)
            {
                objResponseDTO.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                objResponseDTO.Status = 1;
                objResponseDTO.RData = "Error";
            }
            finally
            {
                // Runs on both the success and the failure path, so the connection opened above is
                // closed either way.
                conn.Close();
            }
            return objResponseDTO;

        }

        /// <summary>
        /// Submits a task for QC through dbo.Proc_WorkOrder_SubmitToQC. It uses the same pattern as
        /// UpdateStatus: a connection opened before the try, the command passed by ref, and the
        /// connection closed in finally.
        /// </summary>
        public ResponseDTO<string> SubmitToQC(string workorderId, string userId, string taskId)
        {
            CommonDataAccessLayer objCommonDataAccessLayer = new CommonDataAccessLayer();
            ResponseDTO<string> objResponseDTO = new ResponseDTO<string>();
            SqlCommand sqlCommand = new SqlCommand();
            SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["GridConnection"].ToString());
            conn.Open();
            sqlCommand.Connection = conn;
            try
            {
                sqlCommand.CommandType = CommandType.StoredProcedure;
                // workorderId and userId must be GUID text and taskId integer text. A bad value
                // throws into the catch, while a failure to open the connection above reaches the
                // caller.
                sqlCommand.Parameters.Add("@workorderId", SqlDbType.UniqueIdentifier).Value = new Guid(workorderId);
                sqlCommand.Parameters.Add("@userId", SqlDbType.UniqueIdentifier).Value = new Guid(userId);
                sqlCommand.Parameters.Add("@taskId", SqlDbType.Int).Value = Convert.ToInt32(taskId);
                ResponseDTO<int> taskResult = objCommonDataAccessLayer.AddUpdateData("dbo.Proc_WorkOrder_SubmitToQC", ref sqlCommand, true, true);
                // Unlike UpdateStatus, this returns AddUpdateData's integer result as a string
                // rather than an output message.
                objResponseDTO.RData = taskResult.RData.ToString();
                objResponseDTO.RCode = taskResult.RCode;
                objResponseDTO.Status = taskResult.Status;
            }
            catch (Exception ex)
            {
                objResponseDTO.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                objResponseDTO.Status = 1;
                objResponseDTO.RData = "Error";
            }
            finally
            {
                conn.Close();
            }
            return objResponseDTO;

        }
    }
}
