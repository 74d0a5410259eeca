/*
 * Reads and writes calendar events by turning CalendarDTO objects into stored-procedure
 * SqlCommands and turning the rows that come back into CalendarDTO objects. Each method parses the
 * DTO's id strings into Guids and, where present, its date strings into DateTime, then hands the
 * command to CommonDataAccessLayer's FetchData or AddUpdateData. The three write methods open
 * their own connection from the "GridConnection" connection string, attach it to the command and
 * close it in a finally block. The two read methods pass a command with no connection set.
 * Recurring events are stored as a semicolon-separated rule string, built the same way by the
 * insert and update paths. Every method returns a ResponseDTO or CustomResponse wrapper, whose
 * Status and RCode come from the helper or, when an exception is caught, are set to an error
 * status.
 */
namespace Brarolio.Service_DataAccessLayer
{
    #region USING DIRECTIVES

    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Security.Cryptography;
    using Brarolio.Helper;
    using Brarolio.Service_DTO;

    #endregion USING DIRECTIVES

    /// <summary>
    /// Class File Name : CalenderDataAccessLayer.cs</br>
    ///                                                     
    /// Class Description : This class deals with the concern 
    /// Calender only.
    /// </summary>

    public class CalenderDataAccessLayer
    {
        // Object instance for the connection string

        /* This code is used to get the Connection string */

        string connectionString = ConfigurationManager.ConnectionStrings["GridConnection"].ConnectionString;

        /// <summary>
        /// Fetches every event of one calendar type for a client and user within a date range and
        /// maps each returned row into a CalendarDTO. Only the first table of the DataSet is read.
        /// The result is always a list, and it is empty when there are no rows or when an error
        /// occurs.
        /// </summary>
        public ResponseDTO<List<CalendarDTO>> FetchCalendarDetails(CalendarDTO appointment)
        {
            // The wrapper returned to the caller; its Status and RCode are copied from FetchData
            // on success or set here on failure.
            ResponseDTO<List<CalendarDTO>> objResponseDTO = new ResponseDTO<List<CalendarDTO>>();
            CommonDataAccessLayer commonDal = new CommonDataAccessLayer();
            // Starts empty, so a result with no tables or no rows still returns an empty list
            // rather than null.
            List<CalendarDTO> listCalendarDTO = new List<CalendarDTO>();

            // Everything from parameter building to row mapping sits inside the try, so bad input
            // such as an unparsable Guid or date ends in the catch below rather than escaping to
            // the caller.
            try
            {
                // The command is given no connection or command text here; FetchData receives the
                // procedure name separately along with this command.
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                // The start bound is sent as SqlDbType.Date, which keeps only the calendar day, so
                // a Start of 14:30 still matches events from that day's midnight.
                cmd.Parameters.Add("@start", SqlDbType.Date).Value = Convert.ToDateTime(appointment.Start);
                SqlParameter objEndDateParameter = cmd.Parameters.Add("@end", SqlDbType.DateTime);

                // The end bound is stretched to the last second of its day so the whole End day is
                // included. An End at midnight becomes 23:59:59 the same day. The addition is
                // relative to whatever time End already carries, so an End of 10:00 would reach
                // 09:59:59 the next day.
                DateTime enddate = Convert.ToDateTime(appointment.End);
                enddate = enddate.AddHours(23);
                enddate = enddate.AddMinutes(59);
                objEndDateParameter.Value = enddate.AddSeconds(59);

                // new Guid throws on a null or malformed string, and the catch then turns that
                // into a Status 1 response.
                cmd.Parameters.Add("@clientID", SqlDbType.UniqueIdentifier).Value = new Guid(appointment.ClientId);
                cmd.Parameters.Add("@tokenId", SqlDbType.UniqueIdentifier).Value = new Guid(appointment.TokenID);

                cmd.Parameters.Add("@calendarTypeID", SqlDbType.UniqueIdentifier).Value = new Guid(appointment.CalendarTypeID);
                // The user id goes in as raw text under VarChar, so unlike the other ids it is not
                // checked as a Guid here.
                cmd.Parameters.Add("@userID", SqlDbType.VarChar).Value = appointment.UserUniqueID;

                // The instance filter is always sent as database NULL from this method.
                cmd.Parameters.Add("@calendarInstanceID", SqlDbType.UniqueIdentifier).Value = DBNull.Value;


                // The two trailing flags are passed as false here, whereas FetchEventByID passes
                // true for both.
                ResponseDTO<DataSet> ds = commonDal.FetchData("dbo.Proc_BOS_Calendar_FetchDetails", cmd, false, false);

                // All three checks must pass before Tables[0] is touched; otherwise the loop is
                // skipped and the empty list is returned.
                if (ds != null && ds.RData != null && ds.RData.Tables.Count > 0)
                {
                    DataTable dtCalendarDetails = ds.RData.Tables[0];

                    if (dtCalendarDetails != null && dtCalendarDetails.Rows.Count > 0)
                    {
                        // One CalendarDTO is created per row, keeping the rows in the order the
                        // procedure returned them.
                        for (int i = 0; i < dtCalendarDetails.Rows.Count; i++)
                        {
                            //Logic for fetching the data for the events and appointments
                            CalendarDTO objAppointment = new CalendarDTO();


                            // A database NULL reaches this test as DBNull.Value rather than null,
                            // so it falls through to ToString and becomes an empty string.
                            objAppointment.CalendarEventID = dtCalendarDetails.Rows[i]["CalendarEventID"] == null ? "" : dtCalendarDetails.Rows[i]["CalendarEventID"].ToString();
                            objAppointment.Start = dtCalendarDetails.Rows[i]["Start"] == null ? "" : dtCalendarDetails.Rows[i]["Start"].ToString();
                            objAppointment.End = dtCalendarDetails.Rows[i]["End"] == null ? "" : dtCalendarDetails.Rows[i]["End"].ToString();
                            objAppointment.Subject = dtCalendarDetails.Rows[i]["Subject"] == null ? "" : dtCalendarDetails.Rows[i]["Subject"].ToString();
                            objAppointment.Description = dtCalendarDetails.Rows[i]["Description"] == null ? "" : dtCalendarDetails.Rows[i]["Description"].ToString();
                            objAppointment.EventColor = dtCalendarDetails.Rows[i]["EventColor"] == null ? "" : dtCalendarDetails.Rows[i]["EventColor"].ToString();
                            objAppointment.EventIcon = dtCalendarDetails.Rows[i]["EventIcon"] == null ? "" : dtCalendarDetails.Rows[i]["EventIcon"].ToString();


                            // A NULL or empty rule leaves RecurrenceRule at whatever default
                            // CalendarDTO gives it, instead of setting an empty string.
                            if (dtCalendarDetails.Rows[i]["RecurrenceRule"] != DBNull.Value && dtCalendarDetails.Rows[i]["RecurrenceRule"].ToString() != "")
                            {
                                objAppointment.RecurrenceRule = dtCalendarDetails.Rows[i]["RecurrenceRule"].ToString();
                            }

                            // RecurrenceParentID follows the same rule as RecurrenceRule: it is
                            // set only when the column is neither NULL nor empty.
                            if (dtCalendarDetails.Rows[i]["RecurrenceParentID"] != DBNull.Value && dtCalendarDetails.Rows[i]["RecurrenceParentID"].ToString() != "")
                            {
                                objAppointment.RecurrenceParentID = dtCalendarDetails.Rows[i]["RecurrenceParentID"].ToString();
                            }

                            objAppointment.Frequency = dtCalendarDetails.Rows[i]["Frequency"] == null ? "" : dtCalendarDetails.Rows[i]["Frequency"].ToString();

                            // The numeric recurrence fields are converted only when the column is
                            // not NULL, so Convert.ToInt32 never sees DBNull here.
                            if (dtCalendarDetails.Rows[i]["Interval"] != DBNull.Value)
                            {
                                objAppointment.Interval = Convert.ToInt32(dtCalendarDetails.Rows[i]["Interval"]);
                            }

                            // UntilDate is passed on as the string form of the database value, not
                            // reformatted.
                            if (dtCalendarDetails.Rows[i]["UntilDate"] != DBNull.Value)
                            {
                                objAppointment.UntilDate = dtCalendarDetails.Rows[i]["UntilDate"].ToString();
                            }

                            objAppointment.DayOfWeek = dtCalendarDetails.Rows[i]["DayOfWeek"] == null ? "" : dtCalendarDetails.Rows[i]["DayOfWeek"].ToString();

                            if (dtCalendarDetails.Rows[i]["OccurenceCount"] != DBNull.Value)
                            {
                                objAppointment.OccurenceCount = Convert.ToInt32(dtCalendarDetails.Rows[i]["OccurenceCount"]);
                            }

                            // The flag columns are converted with Convert.ToInt32 with no DBNull
                            // check. A bit column gives 1 or 0 and any non-zero value becomes
                            // true, but a NULL throws and sends the whole fetch into the catch.
                            objAppointment.WeekDay = dtCalendarDetails.Rows[i]["WeekDay"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["WeekDay"]) != 0;

                            objAppointment.IsPrivate = dtCalendarDetails.Rows[i]["IsPrivate"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["IsPrivate"]) != 0;

                            if (dtCalendarDetails.Rows[i]["DayInterval"] != DBNull.Value)
                            {
                                objAppointment.DayInterval = Convert.ToInt32(dtCalendarDetails.Rows[i]["DayInterval"]);
                            }

                            objAppointment.AllDay = dtCalendarDetails.Rows[i]["AllDay"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["AllDay"]) != 0;

                            // ClientId and UserUniqueID on each result come from the row itself,
                            // not from the request.
                            objAppointment.ClientId = dtCalendarDetails.Rows[i]["ClientID"] == null ? "" : dtCalendarDetails.Rows[i]["ClientID"].ToString();
                            objAppointment.UserUniqueID = dtCalendarDetails.Rows[i]["UserID"] == null ? "" : dtCalendarDetails.Rows[i]["UserID"].ToString();
                            objAppointment.IsShared = dtCalendarDetails.Rows[i]["IsShared"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["IsShared"]) != 0;
                            // DataRow values never give a null from ToString (DBNull gives an
                            // empty string), so the result of this line is always the column text.
                            objAppointment.EventType = dtCalendarDetails.Rows[i]["EventType"].ToString() == null ? "" : dtCalendarDetails.Rows[i]["EventType"].ToString();

                            objAppointment.HasAttachment = dtCalendarDetails.Rows[i]["HasAttachment"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["HasAttachment"]) != 0;

                            // Priority and Status are read directly from the first table in this
                            // method, whereas FetchEventByID reads Priority from a second table
                            // and only for tasks.
                            objAppointment.Priority = dtCalendarDetails.Rows[i]["Priority"] == null ? "" : dtCalendarDetails.Rows[i]["Priority"].ToString();
                            objAppointment.Status = dtCalendarDetails.Rows[i]["Status"] == null ? "" : dtCalendarDetails.Rows[i]["Status"].ToString();
                            //Adding Into List.
                            listCalendarDTO.Add(objAppointment);
                        }
                    }
                }

                //----Result

                objResponseDTO.RData = listCalendarDTO;
                // Status and RCode are copied from FetchData even when no rows came back, so an
                // empty list can still carry the helper's own status.
                objResponseDTO.Status = ds.Status;
                objResponseDTO.RCode = ds.RCode;
            }
            catch (Exception sqlEx)
            {
                // The exception is logged before the error response is built.
                LogHelper.WriteErrorLog(sqlEx);
                // Status 1 marks failure here, and RData is reset so callers never receive a
                // partly filled list.
                objResponseDTO.Status = 1;
                objResponseDTO.RData = new List<CalendarDTO>();
                // RCode carries the exception message followed by its stack trace.
                objResponseDTO.RCode = sqlEx.Message + Environment.NewLine + sqlEx.StackTrace;
            }
            return objResponseDTO;
        }

        /// <summary>
        /// Inserts one event, adding recurrence parameters and a packed rule string only when
        /// IsRecurring is true. Optional fields are added as parameters only when they are
        /// non-empty. Returns the insert helper's status and code.
        /// </summary>
        public CustomResponse<string> InsertCalendarDetails(CalendarDTO appointments)
        {
            // Each call creates its own helper and its own connection; nothing is shared between
            // calls.
            CommonDataAccessLayer ObjCommonDal = new CommonDataAccessLayer();
            CustomResponse<string> objResponse = new CustomResponse<string>();

            SqlCommand objCommand = new SqlCommand();
            // The connection is opened before the try, so a failure to open propagates to the
            // caller instead of becoming a Status 1 response.
            SqlConnection objCon = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["GridConnection"].ToString());
            objCon.Open();
            // The command carries this opened connection into AddUpdateData, and the finally block
            // below closes it after the helper returns or throws.
            objCommand.Connection = objCon;

            try
            {
                objCommand.CommandType = CommandType.StoredProcedure;
                #region PARAMETERS

                // Non-recurring events get none of the recurrence parameters, not even as NULL.
                if (appointments.IsRecurring == true)
                {
                    // Frequency, Interval and DayInterval are always sent for a recurring event,
                    // even when they are zero or empty.
                    objCommand.Parameters.Add("@frequency", SqlDbType.NVarChar).Value = appointments.Frequency;

                    objCommand.Parameters.Add("@interval", SqlDbType.Int).Value = appointments.Interval;

                    objCommand.Parameters.Add("@dayInterval", SqlDbType.Int).Value = appointments.DayInterval;

                    // @dayOfWeek is added only when Frequency is "weekly", compared
                    // case-insensitively, so DayOfWeek is ignored as a parameter for other
                    // frequencies, though it still goes into the rule string.
                    if (!String.IsNullOrEmpty(appointments.Frequency) && appointments.Frequency.ToLower() == "weekly")
                    {
                        objCommand.Parameters.Add("@dayOfWeek", SqlDbType.NVarChar).Value = appointments.DayOfWeek;
                    }

                    // An end date and an occurrence count are mutually exclusive parameters: a
                    // non-empty UntilDate wins, and the count is sent only when UntilDate is
                    // empty.
                    if (!String.IsNullOrEmpty(appointments.UntilDate))
                    {
                        objCommand.Parameters.Add("@until", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.UntilDate);
                    }
                    else
                    {
                        objCommand.Parameters.Add("@occurenceCount", SqlDbType.Int).Value = appointments.OccurenceCount;
                    }

                    // The rule always has seven fields in this order: Frequency, Interval,
                    // OccurenceCount, UntilDate, DayInterval, the WeekDay flag and DayOfWeek.
                    // Empty fields stay as blank slots so the positions never shift. For example,
                    // weekly every 2 for 5 occurrences, with no until date, DayInterval 0, WeekDay
                    // false and no days, gives "weekly;2;5;;0;False;".
                    string recurrenceRule = appointments.Frequency;
                    // A null Frequency concatenates as an empty string, so the rule then begins
                    // with ";".
                    recurrenceRule = recurrenceRule + ";" + appointments.Interval.ToString() + ";" + appointments.OccurenceCount.ToString();

                    // OccurenceCount is written into the rule even when UntilDate is set, so both
                    // values appear in the string although only one was sent as a parameter.
                    if (String.IsNullOrEmpty(appointments.UntilDate))
                    {
                        recurrenceRule = recurrenceRule + ";";
                    }
                    else
                    {
                        recurrenceRule = recurrenceRule + ";" + appointments.UntilDate;
                    }

                    recurrenceRule = recurrenceRule + ";" + appointments.DayInterval.ToString();
                    // The WeekDay flag is spelled out as the literal text True or False, not as 1
                    // or 0.
                    if (appointments.WeekDay == true)
                    {
                        recurrenceRule = recurrenceRule + ";True";
                    }
                    else
                    {
                        recurrenceRule = recurrenceRule + ";False";
                    }
                    // A trailing ";" for an empty DayOfWeek keeps the seventh slot present.
                    if (String.IsNullOrEmpty(appointments.DayOfWeek))
                    {
                        recurrenceRule = recurrenceRule + ";";
                    }
                    else
                    {
                        recurrenceRule = recurrenceRule + ";" + appointments.DayOfWeek;
                    }

                    // The packed rule is sent alongside the separate recurrence parameters added
                    // above.
                    objCommand.Parameters.Add("@recurrenceRule", SqlDbType.NVarChar).Value = recurrenceRule;
                }

                objCommand.Parameters.Add("@subject", SqlDbType.NVarChar).Value = appointments.Subject;

                objCommand.Parameters.Add("@description", SqlDbType.NVarChar).Value = appointments.Description;

                objCommand.Parameters.Add("@eventColor", SqlDbType.NVarChar).Value = appointments.EventColor;

                // Each date string is parsed with Convert.ToDateTime under the current culture,
                // and a string that does not parse throws into the catch.
                if (!String.IsNullOrEmpty(appointments.DueDate))
                {
                    objCommand.Parameters.Add("@duedate", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.DueDate);
                }

                if (!String.IsNullOrEmpty(appointments.Priority))
                {
                    objCommand.Parameters.Add("@priority", SqlDbType.NVarChar).Value = appointments.Priority;
                }

                if (!String.IsNullOrEmpty(appointments.Status))
                {
                    objCommand.Parameters.Add("@status", SqlDbType.NVarChar).Value = appointments.Status;
                }

                if (!String.IsNullOrEmpty(appointments.Location))
                {
                    objCommand.Parameters.Add("@location", SqlDbType.NVarChar).Value = appointments.Location;
                }

                // Start and End are optional here; when they are empty, the parameters are simply
                // absent.
                if (!String.IsNullOrEmpty(appointments.Start))
                {
                    objCommand.Parameters.Add("@start", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.Start);
                }

                if (!String.IsNullOrEmpty(appointments.End))
                {
                    objCommand.Parameters.Add("@end", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.End);
                }

                // Booleans are sent as 1 or 0 for the bit parameters.
                objCommand.Parameters.Add("@isPrivate", SqlDbType.Bit).Value = appointments.IsPrivate ? 1 : 0;

                objCommand.Parameters.Add("@allDay", SqlDbType.Bit).Value = appointments.AllDay ? 1 : 0;

                // The client, user and calendar-type ids must all be valid Guid strings, or the
                // insert is abandoned in the catch before reaching the database.
                objCommand.Parameters.Add("@ClientId", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.ClientId);

                objCommand.Parameters.Add("@userID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.UserUniqueID);

                objCommand.Parameters.Add("@calendarTypeID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarTypeID);

                // CreatedBy, EventIcon and EventType are always added, whatever their values.
                objCommand.Parameters.Add("@createdBy", SqlDbType.NVarChar).Value = appointments.CreatedBy;

                objCommand.Parameters.Add("@eventIcon", SqlDbType.NVarChar).Value = appointments.EventIcon;

                objCommand.Parameters.Add("@eventType", SqlDbType.NVarChar).Value = appointments.EventType;

                #endregion PARAMETERS
                // Setting up the response values from the Data method...

                ResponseDTO<int> objResInt = ObjCommonDal.AddUpdateData("dbo.Proc_BOS_Calendar_InsertCalendarDetails", ref objCommand, true, true);

                // Only RCode and Status are copied on success, and RData is left at its default;
                // it is set only in the error path.
                objResponse.RCode = objResInt.RCode;
                objResponse.Status = objResInt.Status;
            }
            catch (Exception sqlEx)
            {
                // The error is logged before the response is filled in.
                LogHelper.WriteErrorLog(sqlEx);
                // Setting up the response values..
                objResponse.RCode = sqlEx.Message + Environment.NewLine + sqlEx.StackTrace;
                // Status 1 with RData "error" marks a failed insert, and RCode holds the message
                // and stack trace.
                objResponse.Status = 1;
                objResponse.RData = "error";
            }
            finally
            {
                // Runs whether or not the insert succeeded, releasing the connection opened above.
                objCon.Close();
            }
            return objResponse;
        }

        /// <summary>
        /// Deletes an event, or with EditSeries its series, identified by event id and calendar
        /// type. The database's return message is sent back as both RData and RCode.
        /// </summary>
        public ResponseDTO<string> DeleteCalendarEvents(CalendarDTO appointments)
        {
            CommonDataAccessLayer objCommonDal = new CommonDataAccessLayer();
            ResponseDTO<string> objResult = new ResponseDTO<string>();

            SqlCommand objCommand = new SqlCommand();
            SqlConnection objCon = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["GridConnection"].ToString());
            // The connection is opened outside the try, so an open failure reaches the caller
            // rather than the "error" response below.
            objCon.Open();
            objCommand.Connection = objCon;

            try
            {
                objCommand.CommandType = CommandType.StoredProcedure;

                // Both ids are parsed as Guids; a malformed value ends in the catch.
                objCommand.Parameters.Add("@calendarEventID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarEventID);
                objCommand.Parameters.Add("@calendarTypeID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarTypeID);

                // The recurrence rule is passed through only when the caller supplied one.
                if (!String.IsNullOrEmpty(appointments.RecurrenceRule))
                {
                    objCommand.Parameters.Add("@recurrenceRule", SqlDbType.NVarChar).Value = appointments.RecurrenceRule;
                }

                // EditSeries is sent as 1 or 0 and tells the procedure whether the edit applies to
                // the series.
                objCommand.Parameters.Add("@editSeries", SqlDbType.Bit).Value = appointments.EditSeries ? 1 : 0;

                ResponseDTO<int> objResInt = objCommonDal.AddUpdateData("dbo.Proc_BOS_Calendar_DeleteEvents", ref objCommand, true, true);

                // @returnMessage is never added by this method, so it must already be on the
                // command when AddUpdateData returns; reading a parameter name that is not there
                // throws, which lands in the catch.
                objResult.RData = objCommand.Parameters["@returnMessage"].Value.ToString();
                // RCode mirrors the returned message instead of holding a separate code.
                objResult.RCode = objResult.RData;
                objResult.Status = objResInt.Status;
            }
            catch (Exception sqlEx)
            {
                LogHelper.WriteErrorLog(sqlEx);
                // Unlike the insert path, the error response here hides the exception text and
                // reports just "error" with Status 1.
                objResult.RCode = "error";
                objResult.Status = 1;
                objResult.RData = "error";
            }
            finally
            {
                // The connection is always closed, whether the delete succeeded or failed.
                objCon.Close();
            }
            return objResult;
        }

        /// <summary>
        /// Updates an existing event, rebuilding its recurrence rule from the DTO, and sends a
        /// fixed, full set of parameters with many optional ones forced to NULL. The DTO passed in
        /// is changed in place: its recurrence fields are overwritten. Returns the procedure's
        /// return message.
        /// </summary>
        public ResponseDTO<string> UpdateCalendarDetails(CalendarDTO appointments)
        {
            CommonDataAccessLayer ObjCommonDal = new CommonDataAccessLayer();
            ResponseDTO<string> objResult = new ResponseDTO<string>();

            SqlCommand objCommand = new SqlCommand();
            SqlConnection objCon = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["GridConnection"].ToString());
            // Opened before the try, like the other write methods, so a failure to open is not
            // turned into an error response.
            objCon.Open();
            objCommand.Connection = objCon;

            try
            {
                objCommand.CommandType = CommandType.StoredProcedure;
                #region PARAMETERS

                // The event and calendar-type ids must parse as Guids before any other parameter
                // is built.
                objCommand.Parameters.Add("@calendarEventID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarEventID);
                objCommand.Parameters.Add("@calendarTypeID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarTypeID);

                //Logic for constructing the recurrence rule..
                string recurrenceRule = "";

                // Builds the same seven-field rule as InsertCalendarDetails. For example, daily
                // every 1 until a given date, with DayInterval 1, WeekDay true and no days, gives
                // "daily;1;0;<until>;1;True;".
                if (appointments.IsRecurring == true)
                {
                    recurrenceRule = appointments.Frequency;
                    recurrenceRule = recurrenceRule + ";" + appointments.Interval.ToString() + ";" + appointments.OccurenceCount.ToString();

                    if (String.IsNullOrEmpty(appointments.UntilDate))
                    {
                        recurrenceRule = recurrenceRule + ";";
                    }
                    else
                    {
                        recurrenceRule = recurrenceRule + ";" + appointments.UntilDate;
                    }

                    recurrenceRule = recurrenceRule + ";" + appointments.DayInterval.ToString();
                    if (appointments.WeekDay == true)
                    {
                        recurrenceRule = recurrenceRule + ";True";
                    }
                    else
                    {
                        recurrenceRule = recurrenceRule + ";False";
                    }
                    if (String.IsNullOrEmpty(appointments.DayOfWeek))
                    {
                        recurrenceRule = recurrenceRule + ";";
                    }
                    else
                    {
                        recurrenceRule = recurrenceRule + ";" + appointments.DayOfWeek;
                    }
                    // The built rule is written back onto the caller's DTO, so the caller sees the
                    // new RecurrenceRule after the call.
                    appointments.RecurrenceRule = recurrenceRule;
                }
                else
                {
                    // A non-recurring update clears the rule and the recurrence fields on the
                    // caller's DTO. The parameters below then send NULL for Frequency and
                    // DayOfWeek and 0 for Interval and OccurenceCount. DayInterval and UntilDate
                    // are not cleared.
                    appointments.RecurrenceRule = null;
                    appointments.DayOfWeek = null;
                    appointments.Interval = 0;
                    appointments.OccurenceCount = 0;
                    appointments.Frequency = null;
                }
                // @recurrenceRule is always added here, carrying either the rebuilt rule or the
                // cleared value.
                objCommand.Parameters.Add("@recurrenceRule", SqlDbType.NVarChar).Value = appointments.RecurrenceRule;
                objCommand.Parameters.Add("@editSeries", SqlDbType.Bit).Value = appointments.EditSeries ? 1 : 0;
                objCommand.Parameters.Add("@userID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.UserUniqueID);
                objCommand.Parameters.Add("@clientID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.ClientId);

                objCommand.Parameters.Add("@eventColor", SqlDbType.NVarChar).Value = appointments.EventColor;
                objCommand.Parameters.Add("@eventIcon", SqlDbType.NVarChar).Value = appointments.EventIcon;
                objCommand.Parameters.Add("@description", SqlDbType.NVarChar).Value = appointments.Description;

                objCommand.Parameters.Add("@modifiedBy", SqlDbType.NVarChar).Value = appointments.ModifiedBy;

                objCommand.Parameters.Add("@subject", SqlDbType.NVarChar).Value = appointments.Subject; 
                // Because these are read after the clearing step, a non-recurring update sends the
                // cleared Frequency and DayOfWeek rather than what the caller passed.
                objCommand.Parameters.Add("@frequency", SqlDbType.NVarChar).Value = appointments.Frequency;
                objCommand.Parameters.Add("@dayOfWeek", SqlDbType.NVarChar).Value = appointments.DayOfWeek;

                if (!String.IsNullOrEmpty(appointments.DueDate))
                {
                    objCommand.Parameters.Add("@duedate", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.DueDate);
                }

                if (!String.IsNullOrEmpty(appointments.Priority))
                {
                    objCommand.Parameters.Add("@priority", SqlDbType.NVarChar).Value = appointments.Priority;
                }

                if (!String.IsNullOrEmpty(appointments.Status))
                {
                    objCommand.Parameters.Add("@status", SqlDbType.NVarChar).Value = appointments.Status;
                }

                if (!String.IsNullOrEmpty(appointments.Location))
                {
                    objCommand.Parameters.Add("@location", SqlDbType.NVarChar).Value = appointments.Location;
                }

                // The until date goes in as @untilDate, while the insert path calls it @until.
                if (!String.IsNullOrEmpty(appointments.UntilDate))
                {
                    objCommand.Parameters.Add("@untilDate", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.UntilDate);
                }

                if (!String.IsNullOrEmpty(appointments.Start))
                {
                    objCommand.Parameters.Add("@start", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.Start);
                }

                if (!String.IsNullOrEmpty(appointments.End))
                {
                    objCommand.Parameters.Add("@end", SqlDbType.DateTime).Value = Convert.ToDateTime(appointments.End);
                }

                // The recurrence numbers are always sent, so for a non-recurring update they carry
                // the zeros set above.
                objCommand.Parameters.Add("@interval", SqlDbType.Int).Value = appointments.Interval;
                objCommand.Parameters.Add("@dayInterval", SqlDbType.Int).Value = appointments.DayInterval;
                objCommand.Parameters.Add("@occurenceCount", SqlDbType.Int).Value = appointments.OccurenceCount;

                objCommand.Parameters.Add("@weekDay", SqlDbType.Bit).Value = appointments.WeekDay ? 1 : 0;
                objCommand.Parameters.Add("@allDay", SqlDbType.Bit).Value = appointments.AllDay ? 1 : 0;

                // IsRecurring and IsDragDrop are sent as explicit bits so the procedure knows the
                // kind of update.
                objCommand.Parameters.Add("@isRecurring", SqlDbType.Bit).Value = appointments.IsRecurring ? 1 : 0;
                objCommand.Parameters.Add("@isPrivate", SqlDbType.Bit).Value = appointments.IsPrivate ? 1 : 0;
                objCommand.Parameters.Add("@isDragDrop", SqlDbType.Bit).Value = appointments.IsDragDrop ? 1 : 0;

                objCommand.Parameters.Add("@createdBy", SqlDbType.NVarChar).Value = appointments.CreatedBy;

                objCommand.Parameters.Add("@eventType", SqlDbType.NVarChar).Value = appointments.EventType;

                // The upload, file, group and attachment parameters are always database NULL from
                // this method.
                objCommand.Parameters.Add("@uploadIDs", SqlDbType.NVarChar).Value = DBNull.Value;
                objCommand.Parameters.Add("@fileNames", SqlDbType.NVarChar).Value = DBNull.Value;
                objCommand.Parameters.Add("@fileIDs", SqlDbType.NVarChar).Value = DBNull.Value;

                objCommand.Parameters.Add("@removedVGroups", SqlDbType.NVarChar).Value = DBNull.Value;
                objCommand.Parameters.Add("@removedAttachments", SqlDbType.NVarChar).Value = DBNull.Value;
                objCommand.Parameters.Add("@vGroups", SqlDbType.NVarChar).Value = DBNull.Value;
                objCommand.Parameters.Add("@isVGroup", SqlDbType.Bit).Value = DBNull.Value;

                // The parent id, instance id, caller tag and second rule slot are likewise always
                // sent as NULL.
                objCommand.Parameters.Add("@recurrenceParentID", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                objCommand.Parameters.Add("@calendarInstanceID", SqlDbType.UniqueIdentifier).Value = DBNull.Value;
                objCommand.Parameters.Add("@calledFrom", SqlDbType.NVarChar).Value = DBNull.Value;
                objCommand.Parameters.Add("@recurrenceRule1", SqlDbType.NVarChar).Value = DBNull.Value;
                // The current time in UTC is sent as @createdOn, typed as DateTimeOffset, on every
                // update call.
                DateTime createdDateTime = DateTime.Now.ToUniversalTime();
                objCommand.Parameters.Add("@createdOn", SqlDbType.DateTimeOffset).Value = createdDateTime;
                // @modifiedOn is always NULL from here.
                objCommand.Parameters.Add("@modifiedOn", SqlDbType.DateTimeOffset).Value = DBNull.Value;
                #endregion PARAMETERS
                // Setting up the response values from the Data method...

                ResponseDTO<int> objResInt = ObjCommonDal.AddUpdateData("dbo.Proc_BOS_Calendar_UpdateDetails", ref objCommand, true, true);
                // The returned message is read from @returnMessage, which this method never adds
                // itself; if it is not on the command the lookup throws into the catch.
                objResult.RData = objCommand.Parameters["@returnMessage"].Value.ToString();
                objResult.RCode = objResult.RData;
                // Status comes from AddUpdateData, while RData and RCode both hold the procedure's
                // message.
                objResult.Status = objResInt.Status;
            }
            catch (Exception sqlEx)
            {
                LogHelper.WriteErrorLog(sqlEx);
                // Failure reports Status 1 with "error" in both RCode and RData, without the
                // exception text.
                objResult.RCode = "error";
                objResult.Status = 1;
                objResult.RData = "error";
            }
            finally
            {
                // The connection is always closed here, whatever the outcome.
                objCon.Close();
            }
            return objResult;
        }

        public ResponseDTO<CalendarDTO> FetchEventByID(CalendarDTO appointments)
        {
            CommonDataAccessLayer commonDal = new CommonDataAccessLayer();
            ResponseDTO<CalendarDTO> objResult = new ResponseDTO<CalendarDTO>();
            // Stays null unless the first table has at least one row, and the caller receives that
            // null as RData.
            CalendarDTO objAppointment = null;

            try
            {
                SqlCommand cmd = new SqlCommand();
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@calendarEventID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarEventID);
                cmd.Parameters.Add("@calendarTypeID", SqlDbType.UniqueIdentifier).Value = new Guid(appointments.CalendarTypeID);

                // Both trailing flags are true here, unlike the list fetch.
                ResponseDTO<DataSet> ds = commonDal.FetchData("dbo.Proc_BOS_Calendar_FetchEventByID", cmd, true, true);

                if (ds != null && ds.RData != null && ds.RData.Tables.Count > 0)
                {
                    DataTable dtCalendarDetails = ds.RData.Tables[0];

                    if (dtCalendarDetails != null && dtCalendarDetails.Rows.Count > 0)
                    {
                        // Each row replaces objAppointment, so if several rows come back only the
                        // last one is returned.
                        for (int i = 0; i < dtCalendarDetails.Rows.Count; i++)
                        {
                            //Logic for fetching the data for the events and appointments
                            objAppointment = new CalendarDTO();

                            objAppointment.CalendarEventID = dtCalendarDetails.Rows[i]["CalendarEventID"] == null ? "" : dtCalendarDetails.Rows[i]["CalendarEventID"].ToString();
                            objAppointment.Start = dtCalendarDetails.Rows[i]["Start"] == null ? "" : dtCalendarDetails.Rows[i]["Start"].ToString();
                            objAppointment.End = dtCalendarDetails.Rows[i]["End"] == null ? "" : dtCalendarDetails.Rows[i]["End"].ToString();
                            objAppointment.Subject = dtCalendarDetails.Rows[i]["Subject"] == null ? "" : dtCalendarDetails.Rows[i]["Subject"].ToString();
                            objAppointment.Description = dtCalendarDetails.Rows[i]["Description"] == null ? "" : dtCalendarDetails.Rows[i]["Description"].ToString();
                            objAppointment.EventColor = dtCalendarDetails.Rows[i]["EventColor"] == null ? "" : dtCalendarDetails.Rows[i]["EventColor"].ToString();
                            objAppointment.EventIcon = dtCalendarDetails.Rows[i]["EventIcon"] == null ? "" : dtCalendarDetails.Rows[i]["EventIcon"].ToString();

                            // Unlike the list fetch, the recurrence and frequency fields are set
                            // to an empty string when the column is NULL, so they are never left
                            // at their defaults.
                            if (dtCalendarDetails.Rows[i]["RecurrenceRule"] != DBNull.Value && dtCalendarDetails.Rows[i]["RecurrenceRule"].ToString() != "")
                            {
                                objAppointment.RecurrenceRule = dtCalendarDetails.Rows[i]["RecurrenceRule"].ToString();
                            }
                            else
                            {
                                objAppointment.RecurrenceRule = "";
                            }


                            // An empty but non-NULL parent id is copied as an empty string, which
                            // gives the same result as the NULL branch.
                            if (dtCalendarDetails.Rows[i]["RecurrenceParentID"] != DBNull.Value)
                            {
                                objAppointment.RecurrenceParentID = dtCalendarDetails.Rows[i]["RecurrenceParentID"].ToString();
                            }
                            else
                            {
                                objAppointment.RecurrenceParentID = "";
                            }

                            if (dtCalendarDetails.Rows[i]["Frequency"] != DBNull.Value)
                            {
                                objAppointment.Frequency = dtCalendarDetails.Rows[i]["Frequency"].ToString();
                            }
                            else
                            {
                                objAppointment.Frequency = "";
                            }

                            if (dtCalendarDetails.Rows[i]["Interval"] != DBNull.Value)
                            {
                                objAppointment.Interval = Convert.ToInt32(dtCalendarDetails.Rows[i]["Interval"]);
                            }

                            if (dtCalendarDetails.Rows[i]["UntilDate"] != DBNull.Value)
                            {
                                objAppointment.UntilDate = dtCalendarDetails.Rows[i]["UntilDate"].ToString();
                            }

                            if (dtCalendarDetails.Rows[i]["DayOfWeek"] != DBNull.Value)
                            {
                                objAppointment.DayOfWeek = dtCalendarDetails.Rows[i]["DayOfWeek"].ToString();
                            }
                            else
                            {
                                objAppointment.DayOfWeek = "";
                            }

                            if (dtCalendarDetails.Rows[i]["OccurenceCount"] != DBNull.Value)
                            {
                                objAppointment.OccurenceCount = Convert.ToInt32(dtCalendarDetails.Rows[i]["OccurenceCount"]);
                            }

                            // The flag columns must not be NULL: Convert.ToInt32 on DBNull throws,
                            // and the catch returns Status 3.
                            objAppointment.WeekDay = dtCalendarDetails.Rows[i]["WeekDay"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["WeekDay"]) != 0;

                            objAppointment.IsPrivate = dtCalendarDetails.Rows[i]["IsPrivate"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["IsPrivate"]) != 0;

                            if (dtCalendarDetails.Rows[i]["DayInterval"] != DBNull.Value)
                            {
                                objAppointment.DayInterval = Convert.ToInt32(dtCalendarDetails.Rows[i]["DayInterval"]);
                            }

                            objAppointment.AllDay = dtCalendarDetails.Rows[i]["AllDay"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["AllDay"]) != 0;

                            objAppointment.ClientId = dtCalendarDetails.Rows[i]["ClientID"] == null ? "" : dtCalendarDetails.Rows[i]["ClientID"].ToString();
                            objAppointment.UserUniqueID = dtCalendarDetails.Rows[i]["UserID"] == null ? "" : dtCalendarDetails.Rows[i]["UserID"].ToString();
                            // ToString on a DataRow value never returns null, so EventType is the
                            // column text, and a NULL column gives an empty string.
                            objAppointment.EventType = dtCalendarDetails.Rows[i]["EventType"].ToString() == null ? "" : dtCalendarDetails.Rows[i]["EventType"].ToString();

                            objAppointment.HasAttachment = dtCalendarDetails.Rows[i]["HasAttachment"] != null && Convert.ToInt32(dtCalendarDetails.Rows[i]["HasAttachment"]) != 0;

                            // The calendar type id and name are filled in only by this
                            // single-event fetch.
                            objAppointment.CalendarTypeID = dtCalendarDetails.Rows[i]["CalendarTypeID"] == null ? "" : dtCalendarDetails.Rows[i]["CalendarTypeID"].ToString();
                            objAppointment.CalendarType = dtCalendarDetails.Rows[i]["CalendarType"] == null ? "" : dtCalendarDetails.Rows[i]["CalendarType"].ToString();
                        }
                    }
                }

                // The second table is used only when it exists, has a row and an event was found.
                // Only its first row is read.
                if (ds.RData.Tables.Count > 1 && objAppointment != null && ds.RData.Tables[1].Rows.Count > 0)
                {
                    DataTable dtEventDetails = ds.RData.Tables[1];

                    // EventType picks which detail columns to read. A NULL type gives an empty
                    // string, which matches neither branch, and the extra details are then
                    // skipped.
                    if (objAppointment.EventType.ToLower() == "task")
                    {
                        // For a task, DueDate, TaskNotes and Priority are copied when not NULL.
                        if (dtEventDetails.Rows[0]["DueDate"] != DBNull.Value)
                        {
                            objAppointment.DueDate = dtEventDetails.Rows[0]["DueDate"].ToString();
                        }

                        if (dtEventDetails.Rows[0]["TaskNotes"] != DBNull.Value)
                        {
                            objAppointment.TaskNotes = dtEventDetails.Rows[0]["TaskNotes"].ToString();
                        }

                        if (dtEventDetails.Rows[0]["Priority"] != DBNull.Value)
                        {
                            objAppointment.Priority = dtEventDetails.Rows[0]["Priority"].ToString();
                        }
                    }
                    else if (objAppointment.EventType.ToLower() == "meeting")
                    {
                        // For a meeting, the actual start and end, ImageURL and MeetingNotes are
                        // copied when not NULL.
                        if (dtEventDetails.Rows[0]["ActualStart"] != DBNull.Value)
                        {
                            objAppointment.ActualStart = dtEventDetails.Rows[0]["ActualStart"].ToString();
                        }

                        if (dtEventDetails.Rows[0]["ActualEnd"] != DBNull.Value)
                        {
                            objAppointment.ActualEnd = dtEventDetails.Rows[0]["ActualEnd"].ToString();
                        }

                        if (dtEventDetails.Rows[0]["ImageURL"] != DBNull.Value)
                        {
                            objAppointment.ImageURL = dtEventDetails.Rows[0]["ImageURL"].ToString();
                        }

                        if (dtEventDetails.Rows[0]["MeetingNotes"] != DBNull.Value)
                        {
                            objAppointment.MeetingNotes = dtEventDetails.Rows[0]["MeetingNotes"].ToString();
                        }
                    }
                }

                objResult.RData = objAppointment;
                // RCode is "success" whenever no exception occurred, including when no event was
                // found.
                objResult.RCode = "success";
                // The status comes from the @statusCode output, which is not added in this method,
                // so it must be present on cmd after FetchData; its value is parsed through its
                // string form into an int.
                objResult.Status = Convert.ToInt32(cmd.Parameters["@statusCode"].Value.ToString());
            }
            catch (Exception sqlEx)
            {
                LogHelper.WriteErrorLog(sqlEx);
                objResult.RCode = sqlEx.Message + Environment.NewLine + sqlEx.StackTrace;
                // Failure here reports Status 3 rather than 1, with RCode holding the message and
                // stack trace and RData null.
                objResult.Status = 3;
                objResult.RData = null;
            }
            return objResult;
        }
    }
}
