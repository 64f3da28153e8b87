/*
 * Supplies the lookups, conversions and stored-procedure calls that the time-and-attendance
 * processing service uses for each employee and day: leave, shift, holiday, week-off, first-in and
 * last-out punch data. Most methods pass OleDb parameters to a procedure through objDatafunction,
 * read the first row of the result, and on any exception write to the event log and return a
 * default (empty string, 0 or an empty DataTable). GetLastOut, GetLastOutPunchType and
 * UpdateAttendance_NordaNix instead rethrow, so their failures reach the caller. CheckLeave keeps
 * its answer in the class field strLeaveDay across calls, so its result depends on what earlier
 * calls left there. The time helpers turn between minute counts and "HH:mm" text, and
 * CheckAdditionalWeekOff works out the date of the nth given weekday of a month.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ServiceProcess;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        /// <summary>
        /// Works out how much of dtmDate a leave record covers, giving "Full Day", "First Session"
        /// or "Second Session". Dates are compared as "yyyy-MM-dd" strings, so any time part is
        /// ignored there. It both reads and writes the field strLeaveDay, and returns that field.
        /// Combinations that match no branch leave the earlier value unchanged.
        /// </summary>
        public String CheckLeave(DateTime dtmDate, String inLeaveFromDate, String inLeaveToDate, String inLeaveFromSession, String inLeaveToSession)
        {
            // Parsing uses the current culture; text that cannot be parsed throws here, and this
            // method does not catch it.
            DateTime dtmFromDate = System.DateTime.Parse(inLeaveFromDate);
            DateTime dtmToDate = System.DateTime.Parse(inLeaveToDate);
            String strFromSession = inLeaveFromSession;
            String strToSession = inLeaveToSession;

            // if leave FromDate and ToDate are EQUAL
            if (dtmFromDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd") && dtmToDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd"))
            {
                // The first-time branch runs only while the field is empty, so the field has to be
                // cleared before a new day is evaluated. Otherwise a single-half leave is read as
                // the second half of a split day.
                if (strLeaveDay == string.Empty) // for the first time
                {
                    // Session values must match "First half" / "Second half" exactly. A leave from
                    // the second half to the first half on the same day matches none of these
                    // branches.
                    if (strFromSession == "First half" && strToSession == "Second half")
                    {
                        strLeaveDay = "Full Day";
                    }
                    else if (strFromSession == "First half" && strToSession == "First half")
                    {
                        strLeaveDay = "First Session";
                    }
                    else if (strFromSession == "Second half" && strToSession == "Second half")
                    {
                        strLeaveDay = "Second Session";
                    }
                }
                else
                {
                    // A second single-session leave on a day that already has a value upgrades it
                    // to "Full Day". This happens whatever the earlier value was, even if it named
                    // the same session.
                    if ((strFromSession == "First half" && strToSession == "First half") || (strFromSession == "Second half" && strToSession == "Second half"))
                    {
                        strLeaveDay = "Full Day";
                    }
                }
            } // if leave FromDate and EmployeeProcessDate are equal and ToDate outside
            else if (dtmFromDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd") && dtmToDate.ToString("yyyy-MM-dd") != dtmDate.ToString("yyyy-MM-dd"))
            {
                // On the leave's first day, starting in the first half means the whole day is
                // taken. Starting in the second half means only the afternoon is.
                if (strFromSession == "First half")
                {
                    strLeaveDay = "Full Day";
                }
                else if (strFromSession == "Second half")
                {
                    strLeaveDay = "Second Session";
                }
                else
                {
                }
            } // if leave ToDate and EmployeeProcessDate are equal and FromDate outside
            else if (dtmFromDate.ToString("yyyy-MM-dd") != dtmDate.ToString("yyyy-MM-dd") && dtmToDate.ToString("yyyy-MM-dd") == dtmDate.ToString("yyyy-MM-dd"))
            {
                // On the leave's last day, ending in the first half covers only the morning.
                // Ending in the second half covers the whole day.
                if (strToSession == "First half")
                {
                    strLeaveDay = "First Session";
                }
                else if (strToSession == "Second half")
                {
                    strLeaveDay = "Full Day";
                }
                else
                {
                }
            }
            //if leave FromDate < EmployeeProcessDate < ToDate
            else if ((DateTime.Parse(dtmFromDate.ToString("yyyy-MM-dd")) < dtmDate) && (DateTime.Parse(dtmToDate.ToString("yyyy-MM-dd"))) > dtmDate)
            {
                strLeaveDay = "Full Day";
            }
            else
            {
            }
            return strLeaveDay;
        }

        /// <summary>
        /// Maps a leave type name to its category label. Only "Restricted Holiday" is shortened
        /// ("RH"); the other four listed names come back unchanged. Any other input, including
        /// null, returns an empty string.
        /// </summary>
        public String GetLeaveCategory(String inType)
        {
            String strLeaveCategory = string.Empty;
            switch (inType)
            {
                case "Leave":
                    strLeaveCategory = "Leave";
                    break;
                case "Restricted Holiday":
                    strLeaveCategory = "RH";
                    break;
                case "Comp Off":
                    strLeaveCategory = "Comp Off";
                    break;
                case "ESI":
                    strLeaveCategory = "ESI";
                    break;
                case "LOP":
                    strLeaveCategory = "LOP";
                    break;
            }
            return strLeaveCategory;
        }

        /// <summary>
        /// Returns the LeaveType column of the first row the procedure yields for the id. The
        /// result is empty when there are no rows, the value is null or blank, or the call fails
        /// (the failure is logged).
        /// </summary>
        public String GetLeaveType(Int64 inLeaveTypeId)
        {
            String strLeaveType = string.Empty;
            try
            {
                DataTable dtable = new DataTable();
                OleDbParameter ParaId = new OleDbParameter("@inLeaveTypeId", inLeaveTypeId);
                OleDbParameter[] selectParam = { ParaId };
                dtable = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetLeaveTypeForservice");
                if (dtable.Rows.Count > 0)
                {
                    if (dtable.Rows[0]["LeaveType"] != DBNull.Value && Convert.ToString(dtable.Rows[0]["LeaveType"]) != string.Empty)
                    {
                        strLeaveType = Convert.ToString(dtable.Rows[0]["LeaveType"]);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:" + "Proc_Ta_GetLeaveTypeForservice" + @"(" + inLeaveTypeId + @"); Error : " + ex.ToString());
            }
            return strLeaveType;
        }

        /// <summary>
        /// Looks up the year-settings id for the given date. The column is read as text and parsed
        /// with int.Parse, so a value that is not an integer is caught, logged and yields 0, as do
        /// a missing row and a null value.
        /// </summary>
        public Int32 GetYearSettingId(DateTime dtmDate)
        {
            Int32 intYearSettingId = 0;
            try
            {
                DataTable dtable = new DataTable();
                OleDbParameter ParaId = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] selectParam = { ParaId };
                dtable = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetYearSettingIdForService");
                if (dtable.Rows.Count > 0)
                {
                    if (dtable.Rows[0]["YearSettings_Id"] != DBNull.Value && Convert.ToString(dtable.Rows[0]["YearSettings_Id"]) != string.Empty)
                    {
                        intYearSettingId = int.Parse(Convert.ToString(dtable.Rows[0]["YearSettings_Id"]));
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetYearSettingId ; Date : " + dtmDate + "; Error : " + ex.ToString());
            }
            return intYearSettingId;
        }

        /// <summary>
        /// Returns the first-in value for a swipe card and date as text. An empty string covers no
        /// data, a null value and a failed call alike.
        /// </summary>
        public string GetFirstIn(string inSwipeCardNo, string inDate)
        {
            DataTable Dt = new DataTable();
            string firstIn = string.Empty;
            try
            {
                OleDbParameter paraSwipeCardNo = new OleDbParameter("@inSwipeCardNo", inSwipeCardNo);
                OleDbParameter paraDate = new OleDbParameter("@inDate", inDate);
                OleDbParameter[] selectParam = { paraSwipeCardNo, paraDate };
                Dt = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetFirstInDetailsForService");
                if (Dt.Rows.Count > 0)
                {
                    if (Dt.Rows[0]["FirstIn"] != DBNull.Value && Convert.ToString(Dt.Rows[0]["FirstIn"]) != string.Empty)
                    {
                        firstIn = Convert.ToString(Dt.Rows[0]["FirstIn"]);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : GetFirstIn(" + "Proc.Name:" + "Proc_Ta_GetFirstInDetailsForService" + @"(" + inSwipeCardNo + ',' + inDate + @"); Error : " + ex.ToString());
            }
            return firstIn;
        }

        /// <summary>
        /// Unlike the other lookups, this one rethrows after logging, so a database failure stops
        /// the caller rather than giving an empty last-out. Its company parameter comes from the
        /// string field gstrCompanyId, while the other procedures in this class use gintCompanyId.
        /// </summary>
        public string GetLastOut(string inSwipeCardNo, string inDate, int intShiftId)
        {
            DataTable Dt = new DataTable();
            string LastOut = string.Empty;
            try
            {
                OleDbParameter paraSwipeCardNo = new OleDbParameter("@Employeecode", inSwipeCardNo);
                OleDbParameter paraDate = new OleDbParameter("@Date", inDate);
                OleDbParameter companyID = new OleDbParameter("@CompanyId", gstrCompanyId);
                OleDbParameter paraShiftid = new OleDbParameter("@intShiftId", intShiftId);
                OleDbParameter[] selectParam = { paraSwipeCardNo, paraDate, companyID, paraShiftid };
                Dt = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetLastOutForServiceDataProcess");
                if (Dt.Rows.Count > 0)
                {
                    if (Dt.Rows[0]["LastOut"] != DBNull.Value && Convert.ToString(Dt.Rows[0]["LastOut"]) != string.Empty)
                    {
                        LastOut = Convert.ToString(Dt.Rows[0]["LastOut"]);
                    }
                }
                return LastOut;
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetLastOut; SwipeCardNo : " + inSwipeCardNo + "; Date : " + inDate + "; Error : " + ex.ToString());
                // Rethrowing with "throw ex" restarts the exception's stack trace at this line.
                throw ex;
            }
        }

        // To identify the date of processing which is in StoreProcedure
        public void FillTempProcessTable()
        {
            try
            {
                // Both values come from class fields, so they must be set before this runs.
                // Failures are only logged and do not stop the caller.
                OleDbParameter paraCompanyId = new OleDbParameter("@CompanyId", gintCompanyId);
                OleDbParameter paraDefaultMonthClosureDate = new OleDbParameter("@DefaultMonthClosureDate", gstrDefaultMonthClosureDate);
                OleDbParameter[] selectParam = { paraCompanyId, paraDefaultMonthClosureDate };
                objDatafunction.SP_Execute(selectParam, "Proc_Ta_GetMonthClosureEndDateForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillTempProcessTable(" + "Proc.Name:" + "Proc_Ta_GetMonthClosureEndDateForService" + @"(" + gintCompanyId + "," + gstrDefaultMonthClosureDate + @")) ; Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Runs three procedures in a fixed order: a delete with no parameters, a child-level
        /// lookup from gintCompanyId, then the process-data insert. Each call has its own try
        /// block, so a failure in one is logged and the next still runs.
        /// </summary>
        public void FillMissedOutEmployees()
        {
            try
            {
                objDatafunction.SP_Execute_NoParam("Proc_Ta_Delete_CompanyDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillMissedOutEmployees() ; Error : " + ex.ToString());
            }

            OleDbParameter parentID = new OleDbParameter("@ParentID", gintCompanyId);
            OleDbParameter[] selectParam = { parentID };
            try
            {
                objDatafunction.SP_Execute(selectParam, "Proc_Ta_GetChildrenLevels");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillMissedOutEmployees(" + "Proc.Name: " + "Proc_Ta_GetChildrenLevels" + @"(" + gintCompanyId + @")) ; Error : " + ex.ToString());
            }

            try
            {
                objDatafunction.SP_Execute_NoParam("PROC_TA_INSERT_PROCESSDATA_SERVICE");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : FillMissedOutEmployees(" + "Proc.Name:" + "PROC_TA_INSERT_PROCESSDATA_SERVICE" + @") ; Error : " + ex.ToString());
            }
        }

        /// <summary>
        /// Finds the shift id for an employee on a date. The result of GetLevelId is converted to
        /// an int and passed as the third parameter. Any failure, including in GetLevelId or the
        /// conversion, is logged and returns 0.
        /// </summary>
        public int GetShiftId(int inEmployeeId, DateTime dtmDate, string inEmployee_Code_Id)
        {
            int intShiftId = 0;
            int intEmpCategoryId = 0;
            try
            {
                // dtmDate.ToString() formats with the current culture, so the text GetLevelId
                // receives depends on the machine's regional settings.
                intEmpCategoryId = Convert.ToInt32(GetLevelId(inEmployee_Code_Id, dtmDate.ToString()));
                OleDbParameter ParaEmployeeID = new OleDbParameter("@EMPLOYEEAUTOID", inEmployeeId);
                OleDbParameter ParaDate = new OleDbParameter("@DATE", dtmDate);
                OleDbParameter paraLevelID = new OleDbParameter("@COMPANYID", intEmpCategoryId);
                OleDbParameter[] selectParam = { ParaEmployeeID, ParaDate, paraLevelID };
                intShiftId = objDatafunction.SP_ExecuteScalar(selectParam, "Proc_TA_SelectShiftIdForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:" + "Proc_TA_SelectShiftIdForService" + @"(" + inEmployeeId + "," + dtmDate + @"); Error : " + ex.ToString());
            }
            return intShiftId;
        }

        /// <summary>
        /// Turns a minute count into "HH:mm". Example: 125 gives floor(125/60)=2 hours and 125%60=5
        /// minutes, so "02:05". The "00" format only pads to two digits, so 6000 minutes gives
        /// "100:00".
        /// </summary>
        public string TimeFormat(double TotMins)
        {
            String str = String.Empty;
            double dhours = System.Math.Floor(TotMins / 60.00d);
            double dmins = TotMins % 60;
            int hours = Convert.ToInt32(dhours);
            int mins = Convert.ToInt32(dmins);
            // Convert.ToInt32 rounds, so a fractional remainder can reach 60. Example: 119.6 gives
            // hours 1 and remainder 59.6, which rounds to 60. This branch then carries it into
            // hours 2 with minutes 0, giving "02:00" rather than "01:60".
            if (Convert.ToInt32(dmins) >= 60)
            {
                mins = Convert.ToInt32(dmins) % 60;
                hours = hours + (Convert.ToInt32(dmins) / 60);
            }
            str = hours.ToString("00") + ":" + mins.ToString("00");
            return str;
        }

        /// <summary>
        /// Parses "H:mm" text into total minutes. Example: "08:30" gives 8*60+30=510. Text without
        /// a colon, or with parts that are not numbers or fall outside the short range, throws, and
        /// this method does not catch it.
        /// </summary>
        public int ConvertHoursMinsToMinutes(string inHoursMins)
        {
            int intTotalMinutes = 0;
            int intHourValue = 0;
            int intMinValue = 0;
            string[] strHoursMins = inHoursMins.Split(':');
            intHourValue = short.Parse(strHoursMins[0]);
            intMinValue = short.Parse(strHoursMins[1]);
            intTotalMinutes = (intHourValue * 60) + intMinValue;
            return intTotalMinutes;
        }

        /// <summary>
        /// Does the same calculation as TimeFormat, including the carry when rounding gives 60. The
        /// "00:00" initial value is always overwritten before the return.
        /// </summary>
        public string ConvertMinutesToHoursMins(double inTotalMinutes)
        {
            string strHoursMins = "00:00";
            double dhours = System.Math.Floor(inTotalMinutes / 60.00d);
            double dmins = inTotalMinutes % 60;
            int hours = Convert.ToInt32(dhours);
            int mins = Convert.ToInt32(dmins);
            if (Convert.ToInt32(dmins) >= 60)
            {
                mins = Convert.ToInt32(dmins) % 60;
                hours = hours + (Convert.ToInt32(dmins) / 60);
            }
            strHoursMins = hours.ToString("00") + ":" + mins.ToString("00");
            return strHoursMins;
        }

        /// <summary>
        /// Returns 1 when dtmDate falls on one of the employee's additional week-off days, such as
        /// the second Saturday, and 0 otherwise. Each returned row names a weekday and a week
        /// ordinal. Any row that matches sets the flag and nothing resets it, so one match is
        /// enough. A failed query is logged and returns 0.
        /// </summary>
        public int CheckAdditionalWeekOff(DateTime dtmDate, string SwipeCardNo)
        {
            DateTime Generatedate;
            string strdate;
            int intWeek = 0;
            int intDay = 0;
            String IsWeekOffCheck = "NE";
            try
            {
                OleDbParameter paraSwipeCardNo = new OleDbParameter("@SwipeCardNo", SwipeCardNo);
                OleDbParameter paradtmDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] selectParam = { paraSwipeCardNo, paradtmDate };
                DataTable Dt = new DataTable();
                Dt = objDatafunction.SelectDatas(selectParam, "Proc_Ta_CheckAdditionalWeekOffForService");
                for (int i = 0; i < Dt.Rows.Count; i++)
                {
                    // Both values are reset for each row, so a row with a missing or unrecognised
                    // day or week is skipped. It does not inherit the previous row's values.
                    intWeek = 0;
                    intDay = 0;
                    if (Dt.Rows[i]["Addl_WeekOff_Day"] != DBNull.Value && Convert.ToString(Dt.Rows[i]["Addl_WeekOff_Day"]) != string.Empty)
                    {
                        intDay = GetWeekDay(Convert.ToString(Dt.Rows[i]["Addl_WeekOff_Day"]));
                    }
                    if (Dt.Rows[i]["Addl_WeekOff_Week"] != DBNull.Value && Convert.ToString(Dt.Rows[i]["Addl_WeekOff_Week"]) != string.Empty)
                    {
                        string strAddl_WeekOff_Week = Convert.ToString(Dt.Rows[i]["Addl_WeekOff_Week"]);
                        switch (strAddl_WeekOff_Week)
                        {
                            case "First Week":
                                intWeek = 1;
                                break;
                            case "Second Week":
                                intWeek = 2;
                                break;
                            case "Third Week":
                                intWeek = 3;
                                break;
                            case "Fourth Week":
                                intWeek = 4;
                                break;
                            case "Fifth Week":
                                intWeek = 5;
                                break;
                            default:
                                intWeek = 0;
                                break;
                        }
                    }
                    // A value of 0 from GetWeekDay (unknown name) or from the default week case
                    // means the row cannot pick a date.
                    if (intWeek != 0 && intDay != 0)
                    {
                        // Builds the 1st of dtmDate's month as "M/01/yyyy" and parses it as
                        // month/day/year, whatever the current culture.
                        strdate = dtmDate.Month + "/01/" + dtmDate.Year;
                        Generatedate = DateTime.Parse(strdate, System.Globalization.CultureInfo.InvariantCulture);
                        // DayOfWeek.ToString() gives the enum's English name
                        // ("Sunday"…"Saturday"), which GetWeekDay maps to 1–7.
                        string strWeek = ((Generatedate.DayOfWeek).ToString());
                        int intGenerateDatedDay = GetWeekDay(strWeek);
                        // This is the number of days from the 1st to the first target weekday,
                        // always 0–6. Example: the 1st is a Wednesday (4) and the target is
                        // Saturday (7). (4+0)%7=4, then (7-4)%7=3, so the first Saturday is the
                        // 4th. When the 1st is already the target day, the outer %7 turns 7 into
                        // 0.
                        int intIncrement = ((7 - ((intGenerateDatedDay + (7 - intDay)) % 7)) % 7);
                        // Each week ordinal after the first adds 7 days, so the second Saturday
                        // above is the 11th. A "Fifth Week" that runs past the month's end lands
                        // in the next month and so never equals dtmDate.
                        DateTime datenew = Generatedate.AddDays(intIncrement + ((intWeek - 1) * 7));
                        // Generatedate is at midnight, so this equality holds only when dtmDate
                        // has no time part.
                        if (datenew == dtmDate)
                        {
                            IsWeekOffCheck = "E";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CheckAdditionalWeekOff ; SwipeCardNo : " + SwipeCardNo + "; Date : " + dtmDate + "; Error : " + ex.ToString());
            }
            if (IsWeekOffCheck == "E")
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }

        // To fetch week day(example Sunday,Monday,Tuesday)
        public int GetWeekDay(string WeekDayName)
        {
            // Maps an English weekday name to 1 (Sunday) through 7 (Saturday). Anything else,
            // including null, gives 0, which callers read as "no day".
            int intDay = 0;
            try
            {
                switch (WeekDayName)
                {
                    case "Sunday":
                        intDay = 1;
                        break;
                    case "Monday":
                        intDay = 2;
                        break;
                    case "Tuesday":
                        intDay = 3;
                        break;
                    case "Wednesday":
                        intDay = 4;
                        break;
                    case "Thursday":
                        intDay = 5;
                        break;
                    case "Friday":
                        intDay = 6;
                        break;
                    case "Saturday":
                        intDay = 7;
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "GetWeekDay()" + "\r\n" + ex.Message);
            }
            return intDay;
        }

        // Gets shift details using ShiftID
        public DataTable GettingShiftDetailsUsingShiftId(int intShiftId)
        {
            // Returns the procedure's result table for the shift, or an empty table if the call
            // fails, so callers should check the row count.
            DataTable dtblShiftDetails = new DataTable();
            try
            {
                OleDbParameter paraShiftId = new OleDbParameter("@intShiftId", intShiftId);
                OleDbParameter[] selectParam = { paraShiftId };
                dtblShiftDetails = objDatafunction.SelectDatas(selectParam, "Proc_TA_ShiftDetailsByIdForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:" + "Proc_TA_ShiftDetailsByIdForService" + @"(" + intShiftId + @")" + "\r\n" + ex.Message.ToString());
            }
            return dtblShiftDetails;
        }

        // check whether leave is applied or not
        public DataTable CheckLeaveAppliedorNot(string inEmployeeCodeId, DateTime dtmDate)
        {
            // An empty table is returned both when no leave exists and when the query fails. The
            // failure only shows in the event log.
            DataTable dtbl = new DataTable();
            try
            {
                OleDbParameter paraEmpCodeId = new OleDbParameter("@inEmployee_Code_Id", inEmployeeCodeId);
                OleDbParameter paraDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] selectParam = { paraEmpCodeId, paraDate };
                dtbl = objDatafunction.SelectDatas(selectParam, "Proc_Ta_SelectLeaveDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:" + "Proc_Ta_SelectLeaveDetailsForService" + @"(" + inEmployeeCodeId + "," + dtmDate + @")" + "\r\n" + ex.Message);
            }
            return dtbl;
        }

        // check whether permission is applied or not
        public DataTable CheckPermissionAppliedorNot(string inEmployeeCodeId, DateTime dtmDate)
        {
            // As with the leave lookup, an empty table can mean either no permission records or a
            // logged failure.
            DataTable dtbl = new DataTable();
            try
            {
                OleDbParameter paraEmpCodeId = new OleDbParameter("@inEmployee_Code_Id", inEmployeeCodeId);
                OleDbParameter paraDate = new OleDbParameter("@dtmDate", dtmDate);
                OleDbParameter[] selectParam = { paraEmpCodeId, paraDate };
                dtbl = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GettingPermissionDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:" + "Proc_Ta_GettingPermissionDetailsForService" + @"(" + inEmployeeCodeId + "," + dtmDate + @")" + "\r\n" + ex.Message);
            }
            return dtbl;
        }

        /// <summary>
        /// Passes the same date as both the from and the to parameters, so the check covers that
        /// single day for the employee. The return is the procedure's return value, and 0 if the
        /// call fails.
        /// </summary>
        public int CheckHoliday(string Date, int inEmployee_Id)
        {
            int intHolidayStatus = 0;
            try
            {
                OleDbParameter paraFromDate = new OleDbParameter("@FromDate", Date);
                OleDbParameter paraToDate = new OleDbParameter("@ToDate", Date);
                OleDbParameter paraHolidayType = new OleDbParameter("@HolidayType", "G");
                OleDbParameter paraEmp_Id = new OleDbParameter("@EmployeeAutoId", inEmployee_Id);
                OleDbParameter[] selectParam = { paraFromDate, paraToDate, paraHolidayType, paraEmp_Id };
                intHolidayStatus = objDatafunction.SP_ExecuteWithReturn(selectParam, "Proc_TA_CheckHolidayBasedOnLevel");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "CheckHoliday()" + "\r\n" + ex.Message);
            }
            return intHolidayStatus;
        }

        // To get OverTimeStatus
        public DataTable OverTimeStatus(int intCompanyId)
        {
            // Returns the basic shift settings for the company as a table, or an empty table on
            // failure.
            DataTable dtbl = new DataTable();
            try
            {
                OleDbParameter paraCompanyId = new OleDbParameter("@CompanyId", intCompanyId);
                OleDbParameter[] selectParam = { paraCompanyId };
                dtbl = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetBasicShiftSettingDetailsForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "OverTimeStatus()" + "\r\n" + ex.Message);
            }
            return dtbl;
        }

        /// <summary>
        /// Finds the out-punch type of the latest closed, non-void clock record for a card and
        /// date. It takes two queries: first the highest Clk_Id with an out date, then that row's
        /// Clk_OutPunchType. It logs and rethrows on failure instead of returning a default.
        /// </summary>
        public string GetLastOutPunchType(string inSwipeCardNo, string inDate)
        {
            DataTable dtblLastOut;
            DataTable dtblOutPunchType;
            string LastOutPunchType;
            string strMaxClk_Id;
            string query;
            int intClk_Id;
            try
            {
                dtblLastOut = new DataTable();
                dtblOutPunchType = new DataTable();
                LastOutPunchType = string.Empty;
                strMaxClk_Id = string.Empty;
                query = string.Empty;
                intClk_Id = 0;
                // Text values are built into the SQL: null becomes empty and each single quote is
                // doubled, so the value stays inside its quoted literal. Clk_Date is compared with
                // the inDate text, so its format must match the column.
                query = "SELECT MAX(Clk_Id) AS LastOut FROM TA_Tbl_ClockDetails WHERE "
                     + " Clk_EmpId = '" + (inSwipeCardNo ?? string.Empty).Replace("'", "''") + "' AND Clk_Date = '" + (inDate ?? string.Empty).Replace("'", "''") + "' "
                     + " AND Clk_OutDate IS NOT NULL AND IsVoid = 0";
                dtblLastOut = objDatafunction.ExeQuery(query, "TA_Tbl_ClockDetails");
                if (dtblLastOut.Rows.Count > 0)
                {
                    if ((dtblLastOut.Rows[0]["LastOut"] != DBNull.Value) && (dtblLastOut.Rows[0]["LastOut"].ToString() != String.Empty))
                    {
                        // MAX over no rows yields a NULL, which the check above catches. This
                        // conversion runs only when a real id came back.
                        intClk_Id = Convert.ToInt32(dtblLastOut.Rows[0]["LastOut"]);
                        if (intClk_Id > 0)
                        {
                            // The id is an int parsed from the first query, so it is added to the
                            // SQL directly without quoting.
                            strMaxClk_Id = "SELECT Clk_OutPunchType AS LastOut FROM TA_Tbl_ClockDetails WHERE Clk_Id = " + intClk_Id;
                            dtblOutPunchType = objDatafunction.ExeQuery(strMaxClk_Id, "TA_Tbl_ClockDetails");
                            if (dtblOutPunchType.Rows.Count > 0)
                            {
                                if ((dtblOutPunchType.Rows[0]["LastOut"] != DBNull.Value) && (dtblOutPunchType.Rows[0]["LastOut"].ToString() != String.Empty))
                                {
                                    LastOutPunchType = Convert.ToString(dtblOutPunchType.Rows[0]["LastOut"]);
                                }
                            }
                        }
                    }
                }
                return LastOutPunchType;
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetLastOutPunchType; SwipeCardNo : " + inSwipeCardNo + "; Date : " + inDate + "; Error : " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns the first-in punch type for the card and date from the procedure's FirstIn
        /// column. The result is an empty string on no data or a logged failure.
        /// </summary>
        public string GetFirstInPunchType(string inSwipeCardNo, string inDate)
        {
            string firstInPunchType = string.Empty;
            try
            {
                DataTable Dt = new DataTable();
                OleDbParameter paraSwipeCardNo = new OleDbParameter("@inSwipeCardNo", inSwipeCardNo);
                OleDbParameter paraDate = new OleDbParameter("@inDate", inDate);
                OleDbParameter[] selectParam = { paraSwipeCardNo, paraDate };
                Dt = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetFirstInPunchTypeForService");
                if (Dt.Rows.Count > 0)
                {
                    if (Dt.Rows[0]["FirstIn"] != DBNull.Value && Convert.ToString(Dt.Rows[0]["FirstIn"]) != string.Empty)
                    {
                        firstInPunchType = Convert.ToString(Dt.Rows[0]["FirstIn"]);
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetFirstInPunchType; SwipeCardNo : " + inSwipeCardNo + "; Date : " + inDate + "; Error : " + ex.Message);
            }
            return firstInPunchType;
        }

        public void UpdateBLLeave()
        {
            try
            {
                // Runs the bonus-leave update procedure with no parameters. A failure is logged
                // and does not stop the caller.
                objDatafunction.SP_Execute_NoParam("Proc_Ta_UpdateBonusLeavesForService");
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : Proc_Ta_UpdateBonusLeavesForService();Error : " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the procedure's return value for the page id. Any failure gives 0 with nothing
        /// logged, so a failed check looks the same as a page that is not licensed.
        /// </summary>
        public int CheckPageExistsInLicense(int pageID)
        {
            int intResult = 0;
            try
            {
                OleDbParameter paraPageId = new OleDbParameter("@pageID", pageID);
                OleDbParameter[] selectParam = { paraPageId };
                intResult = objDatafunction.SP_ExecuteWithReturn(selectParam, "Proc_TA_CheckPageExistsInLicense");
            }
            catch
            {
                intResult = 0;
            }
            return intResult;
        }

        public void UpdateAttendance_NordaNix(string EmployeeCodeID, DateTime Date, int EmpCategoryID, string FirstSession, string SecondSession, string Intime
, string Outtime, int ShiftID)
        {
            try
            {
                // The eight parameters are passed in this order to the procedure. The order stays
                // fixed so the values keep reaching the procedure in the same sequence.
                OleDbParameter ParaEmployeeCodeID = new OleDbParameter("@EmployeeCodeID", EmployeeCodeID);
                OleDbParameter paraDate = new OleDbParameter("@Date", Date);
                OleDbParameter paraEmpCatID = new OleDbParameter("@EmpCategoryID", EmpCategoryID);
                OleDbParameter paraFrstSession = new OleDbParameter("@FirstSession", FirstSession);
                OleDbParameter paraScndSession = new OleDbParameter("@SecondSession", SecondSession);
                OleDbParameter paraIntime = new OleDbParameter("@Intime", Intime);
                OleDbParameter paraOutTime = new OleDbParameter("@Outtime", Outtime);
                OleDbParameter paraShiftId = new OleDbParameter("@ShiftID", ShiftID);
                OleDbParameter[] selectParam = { ParaEmployeeCodeID, paraDate, paraEmpCatID, paraFrstSession, paraScndSession, paraIntime, paraOutTime, paraShiftId };
                objDatafunction.SP_Execute(selectParam, "Proc_TA_UpdateAttendance_Nordanix");
            }
            catch (Exception ex)
            {
                // Failures are not logged here; they are rethrown to the caller, and the stack
                // trace restarts at this line.
                throw ex;
            }
        }
    }
}
