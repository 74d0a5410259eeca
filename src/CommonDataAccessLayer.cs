/*
 * Runs SQL Server stored procedures and statements against the connection string named
 * GridConnection and wraps their outputs in response objects. Each write or fetch method takes a
 * SqlCommand the caller has built and sets its CommandText. It can also append the @statusCode and
 * @returnMessage output parameters, then runs the command and copies those outputs into the
 * response. In these methods, failures are logged through LogHelper and returned as a response
 * carrying -1 and the exception text instead of being thrown. The by-ref AddUpdateData and
 * FetchData overloads run on the connection already on the command, while both
 * AddUpdateDataGridApi overloads open their own; IsTokenValid stands apart and returns a plain
 * bool from a fixed token procedure.
 */
using Grid_API.DTO;
using Brarolio.Helper;
using Brarolio.Service_DTO;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace Brarolio.Service_DataAccessLayer
{
    /// <summary>
    /// The class keeps only the connection string, so every method except the by-ref AddUpdateData
    /// and FetchData overloads builds, opens and closes its own connection per call.
    /// </summary>
    public class CommonDataAccessLayer
    {
        /// <summary>
        /// Read when an instance is constructed; if the config has no GridConnection entry, the
        /// indexer yields null and the constructor fails with a NullReferenceException.
        /// </summary>
        string connectionString = ConfigurationManager.ConnectionStrings["GridConnection"].ConnectionString;
        public CommonDataAccessLayer()
        {

        }
        public bool IsTokenValid(string tokenId)
        {
            bool isvalid = false;
            // Null or empty input returns false before any database work is done.
            if (string.IsNullOrEmpty(tokenId))
            {
                return false;
            }
            using (SqlConnection con = new SqlConnection(connectionString))
            {
                // Open runs outside the try below, so a connection failure reaches the caller as
                // an exception rather than as false.
                con.Open();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText = "dbo.Proc_BOS_Auth_ValidateToken";
                cmd.CommandType = CommandType.StoredProcedure;
                // new Guid throws FormatException for text that is not a GUID, and since this is
                // also outside the try, such input throws instead of returning false.
                cmd.Parameters.Add("@tokenID", SqlDbType.UniqueIdentifier).Value = new Guid(tokenId);
                cmd.Parameters.Add("@interval", SqlDbType.Int).Value = 240;
                cmd.Parameters.Add("@returnMessage", SqlDbType.VarChar, 50).Value = DBNull.Value;
                cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                // @statusCode is sent as an input with value 0 and is never read back.
                cmd.Parameters.Add("@statusCode", SqlDbType.Bit).Value = 0;
                try
                {
                    cmd.ExecuteNonQuery();
                    if (cmd.Parameters["@returnMessage"].Value.ToString().Trim() == "Token is Valid")
                    {
                        isvalid = true;
                    }
                    else
                    {
                        isvalid = false;
                    }
                }
                catch (Exception ex)
                {
                    LogHelper.WriteErrorLog(ex);
                    isvalid = false;
                }
                finally
                {
                    con.Close();
                }
            }

            return isvalid;
        }
        public ResponseDTO<int> AddUpdateDataOld(string commandKey, SqlCommand cmd, bool isReturnmsg, bool isStatuscode)
        {
            ResponseDTO<int> response = new ResponseDTO<int>();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    // Everything from Open onward is logged here and passed on to the outer catch,
                    // which sets -1.
                    try
                    {
                        con.Open();
                        cmd.Connection = con;
                        // CommandType is not set here, so it stays whatever the caller chose,
                        // which is Text unless changed.
                        cmd.CommandText = commandKey;
                        // The output parameters are appended to the caller's command object, so
                        // they are still on cmd after the call returns.
                        if (isStatuscode)
                        {
                            cmd.Parameters.Add("@statusCode", SqlDbType.Int).Value = 0;
                            cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                        }
                        if (isReturnmsg)
                        {
                            cmd.Parameters.Add("@returnMessage", SqlDbType.VarChar, 500).Value = DBNull.Value;
                            cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                        }
                        cmd.ExecuteNonQuery();
                        if (isStatuscode)
                        {
                            // A DBNull status becomes an empty string, which Convert.ToInt32
                            // cannot parse, so the call ends in the -1 response.
                            response.Status = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
                            response.RData = response.Status;
                        }
                        if (isReturnmsg)
                        {
                            // On success RCode holds the procedure's message; on failure the outer
                            // catch replaces it with the exception message and stack trace.
                            response.RCode = cmd.Parameters["@returnMessage"].Value.ToString();
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogHelper.WriteErrorLog(ex2);
                        throw;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                response.Status = -1;
                response.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                response.RData = -1;
            }
            return response;
        }
        /// <summary>
        /// A status bit of true becomes 1 and false becomes 0, and it is copied into both Status
        /// and RData. If the procedure fails, both fields are -1.
        /// </summary>
        public ResponseDTO<int> AddUpdateData(string commandKey, SqlCommand cmd, bool isReturnmsg, bool isStatuscode)
        {
            ResponseDTO<int> response = new ResponseDTO<int>();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    try
                    {
                        con.Open();
                        cmd.Connection = con;
                        cmd.CommandText = commandKey;
                        if (isStatuscode)
                        {
                            // Declared as Bit, so the procedure's status is read back as true or
                            // false. A DBNull output makes Convert.ToBoolean throw
                            // InvalidCastException, which also ends in the -1 response.
                            cmd.Parameters.Add("@statusCode", SqlDbType.Bit).Value = 0;
                            cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                        }
                        if (isReturnmsg)
                        {
                            cmd.Parameters.Add("@returnMessage", SqlDbType.NVarChar, 500).Value = DBNull.Value;
                            cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                        }
                        cmd.ExecuteNonQuery();
                        if (isStatuscode)
                        {
                            response.Status = Convert.ToBoolean(cmd.Parameters["@statusCode"].Value) == true ? 1 : 0;
                            response.RData = response.Status;
                        }
                        if (isReturnmsg)
                        {
                            response.RCode = cmd.Parameters["@returnMessage"].Value.ToString();
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogHelper.WriteErrorLog(ex2);
                        throw;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                response.Status = -1;
                response.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                response.RData = -1;
            }
            return response;
        }
        /// <summary>
        /// Opens no connection. ExecuteNonQuery needs cmd to already hold an open connection, or it
        /// throws InvalidOperationException, which lands in the catch; the connection is left open
        /// for the caller. Status is read as an Int, not a Bit.
        /// </summary>
        public ResponseDTO<int> AddUpdateData(string commandKey, ref SqlCommand cmd, bool isReturnmsg, bool isStatuscode)
        {
            ResponseDTO<int> response = new ResponseDTO<int>();
            try
            {
                // cmd itself is never reassigned, so the caller's variable still refers to the
                // same command, now carrying the added output parameters.
                cmd.CommandText = commandKey;
                if (isStatuscode)
                {
                    cmd.Parameters.Add("@statusCode", SqlDbType.Int).Value = 0;
                    cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                }
                if (isReturnmsg)
                {
                    cmd.Parameters.Add("@returnMessage", SqlDbType.NVarChar, 500).Value = DBNull.Value;
                    cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                }
                cmd.ExecuteNonQuery();
                if (isStatuscode)
                {
                    response.Status = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
                    response.RData = response.Status;
                }
                if (isReturnmsg)
                {
                    response.RCode = cmd.Parameters["@returnMessage"].Value.ToString();
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // The command text is logged next to the exception, so the failing procedure can
                // be found in the log.
                LogHelper.WriteErrorLog("Executing Script: " + commandKey);
                response.Status = -1;
                response.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                response.RData = -1;
            }
            return response;
        }


        /// <summary>
        /// Fills a WorkOrderResponse. Data and Status take the integer status, Message first holds
        /// the status as text, then the return message replaces it when one is requested, and RCode
        /// mirrors Message. Example: status 1 and message "Saved" give Data 1, Status 1, and
        /// Message and RCode "Saved"; with only the status flag, Message is "1".
        /// </summary>
        public WorkOrderResponse<int> AddUpdateDataGridApi(string commandKey, SqlCommand cmd, bool isReturnmsg, bool isStatuscode)
        {
            WorkOrderResponse<int> response = new WorkOrderResponse<int>();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    try
                    {
                        con.Open();
                        cmd.Connection = con;
                        cmd.CommandText = commandKey;
                        if (isStatuscode)
                        {
                            cmd.Parameters.Add("@statusCode", SqlDbType.Int).Value = 0;
                            cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                        }
                        if (isReturnmsg)
                        {
                            cmd.Parameters.Add("@returnMessage", SqlDbType.NVarChar, 500).Value = DBNull.Value;
                            cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                        }
                        cmd.ExecuteNonQuery();
                        if (isStatuscode)
                        {
                            response.Data = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
                            response.Status = response.Data;
                            // Overwritten just below when isReturnmsg is true, so the status text
                            // survives in Message only when no return message is requested.
                            response.Message = cmd.Parameters["@statusCode"].Value.ToString();
                        }
                        if (isReturnmsg)
                        {
                            response.Message = cmd.Parameters["@returnMessage"].Value.ToString();
                            response.RCode = response.Message;
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogHelper.WriteErrorLog(ex2);
                        throw;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // This catch sets only Message and Data. Status and RCode keep whatever was
                // assigned before the failure, or their defaults if nothing was.
                LogHelper.WriteErrorLog(ex);
                response.Message = ex.Message + Environment.NewLine + ex.StackTrace;
                response.Data = -1;
            }
            return response;
        }
        /// <summary>
        /// Despite taking cmd by ref, this opens its own connection just like the overload above.
        /// It assigns that connection to cmd, replacing any connection the caller had set.
        /// </summary>
        public WorkOrderResponse<int> AddUpdateDataGridApi(string commandKey, ref SqlCommand cmd, bool isReturnmsg, bool isStatuscode)
        {
            WorkOrderResponse<int> response = new WorkOrderResponse<int>();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    try
                    {
                        con.Open();
                        // The new connection is closed in the finally, so after the call cmd
                        // points at a closed connection.
                        cmd.Connection = con;
                        cmd.CommandText = commandKey;
                        if (isStatuscode)
                        {
                            cmd.Parameters.Add("@statusCode", SqlDbType.Int).Value = 0;
                            cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                        }
                        if (isReturnmsg)
                        {
                            cmd.Parameters.Add("@returnMessage", SqlDbType.NVarChar, 500).Value = DBNull.Value;
                            cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                        }
                        cmd.ExecuteNonQuery();
                        if (isStatuscode)
                        {
                            // Convert.ToInt32 on the text form throws if the output is DBNull,
                            // because it becomes an empty string. The catches log that, and Data
                            // becomes -1.
                            response.Data = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
                            response.Status = response.Data;
                            response.Message = cmd.Parameters["@statusCode"].Value.ToString();
                        }
                        if (isReturnmsg)
                        {
                            response.Message = cmd.Parameters["@returnMessage"].Value.ToString();
                            response.RCode = response.Message;
                        }
                    }
                    catch (Exception ex2)
                    {
                        LogHelper.WriteErrorLog(ex2);
                        throw;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                response.Message = ex.Message + Environment.NewLine + ex.StackTrace;
                response.Data = -1;
            }
            return response;
        }
        /// <summary>
        /// Runs the command through a SqlDataAdapter and returns every result set as a table in one
        /// DataSet, so a procedure with two SELECTs yields two tables. The output parameters are
        /// read only after Fill, once all results have been consumed.
        /// </summary>
        public ResponseDTO<DataSet> FetchData(string sp, SqlCommand cmd, bool isReturnMessage, bool isStatus)
        {
            ResponseDTO<DataSet> response = new ResponseDTO<DataSet>();
            try
            {
                using (SqlConnection con = new SqlConnection(connectionString))
                {
                    try
                    {
                        con.Open();
                        cmd.Connection = con;
                        cmd.CommandText = sp;
                        if (isStatus)
                        {
                            // These output parameters are added before the adapter is created, so
                            // the adapter runs the command with them attached.
                            cmd.Parameters.Add("@statusCode", SqlDbType.Int).Value = 0;
                            cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                        }
                        if (isReturnMessage)
                        {
                            cmd.Parameters.Add("@returnMessage", SqlDbType.VarChar, 500).Value = DBNull.Value;
                            cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                        }
                        SqlDataAdapter da = new SqlDataAdapter(cmd);
                        DataSet ds = new DataSet();
                        da.Fill(ds);
                        if (isStatus)
                        {
                            // As in the write methods, a DBNull status cannot be parsed here and
                            // sends the call to the failure response.
                            response.Status = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
                        }
                        if (isReturnMessage)
                        {
                            response.RCode = cmd.Parameters["@returnMessage"].Value.ToString();
                            // On success Message equals RCode. On failure, RCode gets the message
                            // plus the stack trace while Message gets only the message.
                            response.Message = response.RCode;
                        }
                        // RData is assigned only after a successful Fill. If anything fails, the
                        // outer catch sets Status -1 and RData null.
                        response.RData = ds;
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteErrorLog(ex);
                        // The procedure name is logged with the exception here, and then the outer
                        // catch logs the same exception a second time.
                        LogHelper.WriteErrorLog("Executing Script: " + sp);
                        throw;
                    }
                    finally
                    {
                        con.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                response.Status = -1;
                response.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                response.RData = null;
                response.Message = ex.Message;
            }
            return response;
        }
        /// <summary>
        /// Uses the connection already on cmd instead of opening one. Fill opens a closed
        /// connection and closes it again afterwards, so the caller may pass it open or closed, and
        /// an open one stays open. A command with no connection makes Fill throw, which gives the
        /// -1 response.
        /// </summary>
        public ResponseDTO<DataSet> FetchData(string sp, ref SqlCommand cmd, bool isReturnMessage, bool isStatus)
        {
            ResponseDTO<DataSet> response = new ResponseDTO<DataSet>();
            try
            {
                cmd.CommandText = sp;
                if (isStatus)
                {
                    cmd.Parameters.Add("@statusCode", SqlDbType.Int).Value = 0;
                    cmd.Parameters["@statusCode"].Direction = ParameterDirection.Output;
                }
                if (isReturnMessage)
                {
                    cmd.Parameters.Add("@returnMessage", SqlDbType.VarChar, 500).Value = DBNull.Value;
                    cmd.Parameters["@returnMessage"].Direction = ParameterDirection.Output;
                }
                SqlDataAdapter da = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                // If the procedure returns no result sets, ds stays empty with no tables but is
                // still returned as RData.
                da.Fill(ds);
                if (isStatus)
                {
                    response.Status = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
                }
                if (isReturnMessage)
                {
                    response.RCode = cmd.Parameters["@returnMessage"].Value.ToString();
                    response.Message = response.RCode;
                }
                response.RData = ds;
            }
            catch (Exception ex)
            {
                LogHelper.WriteErrorLog(ex);
                // Both overloads report failure the same way: Status -1, RData null, and the
                // exception text split between RCode and Message.
                response.Status = -1;
                response.RCode = ex.Message + Environment.NewLine + ex.StackTrace;
                response.RData = null;
                response.Message = ex.Message;
            }
            return response;
        }
    }
}
