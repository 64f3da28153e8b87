/*
 * Computes per-day attendance values for a time-check processing service and writes absent,
 * holiday or weekly-off days into TA_Tbl_ProcessedData. It also computes break, physical, on-duty,
 * supposed-to-work and late-entry minutes, and looks up level and company ids. Database work goes
 * through objDatafunction, either as stored-procedure calls (SelectDatas, SP_Execute) or as a raw
 * query (ExeQuery). Most methods catch exceptions, log them with WriteErrorToEventLog and return
 * their starting value, such as 0, "0" or a zero TimeSpan. UpdateAttendance_Absent reads the
 * strLeaveDay field, which CalculateLateEntry clears and then sets, so its output depends on which
 * date CalculateLateEntry last handled.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ServiceProcess;

namespace TimecheckDataProcess
{
    public  partial class TimeCheckDataProcessService : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Builds one UPDATE statement for the processed-data row whose Process_Rec_ID is given,
        /// then hands the whole statement text to Proc_Ta_UpdateProcessedDataForService.
        /// strLeaveCode and strFNAttendanceCode must be non-null because Replace is called on them
        /// directly. strANAttendanceCode may be null and is then written as an empty string.
        /// Work-hour and punch fields are filled or cleared according to the shift id and the
        /// missing punches.
        /// </summary>
        private void UpdateAttendance_Absent(string gstrAttendance, int intShiftId,
          double dblTotalDays, string strLeaveCode, string strFNAttendanceCode,
          string strANAttendanceCode, string strFirstInDateTime, string strLastOutDateTime,
          bool isTempWeekday, string strWorkHrs, DateTime dtmWorkHrs, string strActualShiftStartTime,
          string strShift_EndTime, int intYearSettingId, int inProcess_Rec_ID,
          int EarlyEntryCalc, int lateExitCalc)
        {
            #region Update TotalDays,AttendanceCode(FN,AN),Attendance

            string sUpdate = "UPDATE TA_Tbl_ProcessedData ";
            // Every text value has its single quotes doubled, so a value such as O'Brien stays
            // inside its SQL literal. ProcessFlag is set to 1, and HrsWork and Status are cleared
            // on every call.
            sUpdate += " SET Shift_Id = " + intShiftId + ",TotalDays = " + dblTotalDays + ",LeaveCode = '" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1,HrsWork = NULL,Status = NULL,";
            // An empty attendance text is written as N'Absent'. Any other text is written as
            // given. Both branches write the forenoon and afternoon codes the same way.
            if (gstrAttendance == string.Empty)
            {
                sUpdate += "Attendance =N'Absent',";
                sUpdate += " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + (strANAttendanceCode ?? string.Empty).Replace("'", "''") + "',";
            }
            else
            {
                sUpdate += "Attendance =N'" + gstrAttendance.Replace("'", "''") + "',";
                sUpdate += " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + (strANAttendanceCode ?? string.Empty).Replace("'", "''") + "',";
            }

            #endregion

            #region Update InTime,OutTime,LateIn,EarlyOut,LateInMins,EarlyOutMins,ExtraMins,Hrs,Hrsless,Inpunch,Outpunch,Indate,Outdate,WorkHrs,
            // The in-punch columns are reset only when no first-in time exists. When one exists,
            // InTime, LateIn and the related columns are left as they are in the row.
            if (strFirstInDateTime == string.Empty)
            {
                sUpdate += "InTime = '00:00',LateIn='00:00',LateInMins=0,";
                sUpdate += "Inpunch=NULL,";
                sUpdate += "Indate=NULL,";
            }
            // With no last-out time, every out-side and overtime column is zeroed or nulled
            // together, so no overtime figure outlives a missing out punch.
            if (strLastOutDateTime == string.Empty)
            {
                sUpdate += "OutTime = '00:00',EarlyOut='00:00',EarlyOutMins=0,HrsExtra='00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT='00:00',OffOT='00:00',HolOT='00:00',";
                sUpdate += "Outdate=NULL,";
                sUpdate += "Outpunch=NULL,";
            }
            //ActualShiftStartTime,ActualShiftEndTime
            if (intShiftId > 0)
            {
                string strHours;
                string strMinutes;
                strHours = string.Empty;
                strMinutes = string.Empty;
                // strLeaveDay is an instance field, not a parameter, so a full-day leave found by
                // an earlier CalculateLateEntry call forces WorkHrs to '00:00'. Each fragment
                // before this one ends with a comma, so WorkHrs needs no leading comma.
                if (strLeaveDay == "Full Day")
                    sUpdate += "WorkHrs = '00:00'";
                else
                {
                    // On a temporary weekday the caller's WorkHrs text is stored as given.
                    // Otherwise the hour and minute of dtmWorkHrs are formatted.
                    if (isTempWeekday)
                        sUpdate += "WorkHrs = '" + (strWorkHrs ?? string.Empty).Replace("'", "''") + "'";
                    else
                    {
                        // Pads the hour and minute to two digits. For example, 8 hours 5 minutes
                        // gives "08" and "05", which are written as '08:05'.
                        strHours = dtmWorkHrs.Hour.ToString().Length > 1 ? dtmWorkHrs.Hour.ToString() : "0" + dtmWorkHrs.Hour.ToString();
                        strMinutes = dtmWorkHrs.Minute.ToString().Length > 1 ? dtmWorkHrs.Minute.ToString() : "0" + dtmWorkHrs.Minute.ToString();
                        sUpdate += "WorkHrs = '" + strHours + ":" + strMinutes + "'";
                    }
                }

                // The shift start and end are reformatted to 12-hour text with a designator, so
                // 21:30 becomes "09:30 PM" in a culture that uses AM/PM. An empty string leaves
                // that column untouched.
                if (strActualShiftStartTime != "")
                    sUpdate += ",Shift_StartTime = '" + DateTime.Parse(strActualShiftStartTime).ToString("hh:mm tt") + "'";
                if (strShift_EndTime != "")
                    sUpdate += ",Shift_EndTime = '" + DateTime.Parse(strShift_EndTime).ToString("hh:mm tt") + "'";
            }
            else
            {
                // Without a shift (id 0 or less), the work hours and both shift times are set to
                // NULL rather than zero.
                sUpdate += "WorkHrs = NULL";
                sUpdate += ",Shift_StartTime = Null";
                sUpdate += ",Shift_EndTime = Null";
            }

            //others(EarlyEntry,LateExit,HrsLess(set time in hr to Zero),
            //			BreakHrs(set time in hr to Zero),LunchHrs(set time in hr to Zero),HoursWorkInMins(set 0),
            //			BreakHrsInMins(set 0),LunchHrsInMins(set 0),YearSettingId
            sUpdate += ",EarlyEntry =" + (EarlyEntryCalc == 1 ? EarlyEntryCalc : 0);
            // Only the value 1 is written through for EarlyEntry and LateExit. Any other input,
            // such as 2 or -1, is stored as 0.
            sUpdate += ",LateExit = " + (lateExitCalc == 1 ? lateExitCalc : 0);
            sUpdate += ",HrsLess = '00:00'";
            sUpdate += ",BreakHrs = '00:00'";
            sUpdate += ",LunchHrs = '00:00'";
            // The minute columns are written as quoted '0' literals, and the database converts
            // them to the column type.
            sUpdate += ",HoursWorkInMins = '0'";
            sUpdate += ",BreakHrsInMins = '0'";
            sUpdate += ",LunchHrsInMins = '0'";
            sUpdate += ",YearSettingId = '" + intYearSettingId + "'";
            #endregion
            // Restricts the update to the single processed row, so a wrong inProcess_Rec_ID
            // changes no row or a different one.
            sUpdate += " WHERE Process_Rec_ID = " + inProcess_Rec_ID;

            // By this point sUpdate always holds the full statement, so the procedure call always
            // runs.
            if (sUpdate != string.Empty)
            {
                OleDbParameter prmSQLQuery;

                // The finished SQL text is passed as the value of @UpdateQuery instead of being
                // run through ExeQuery.
                prmSQLQuery = new OleDbParameter("@UpdateQuery", sUpdate);

                OleDbParameter[] prmUpdate = { prmSQLQuery };
                
                    objDatafunction.SP_Execute(prmUpdate, "Proc_Ta_UpdateProcessedDataForService");

            }
        }

        /// <summary>
        /// Sets all three outputs to the same "Absent" text, which matches the text
        /// UpdateAttendance_Absent writes when it receives an empty attendance.
        /// </summary>
        private static void GetAbsentAttendanceDetails(out string gstrAttendance, out string strFNAttendanceCode,
            out string strANAttendanceCode)
        {
            gstrAttendance = "Absent";
            strFNAttendanceCode = "Absent";
            strANAttendanceCode = "Absent";
        }
        /// <summary>
        /// Marks the whole day, the forenoon and the afternoon as "Holiday".
        /// </summary>
        private static void GetHolidayAttendanceStatus(out string gstrAttendance, out string strFNAttendanceCode,
            out string strANAttendanceCode)
        {
            gstrAttendance = "Holiday";
            strANAttendanceCode = "Holiday";
            strFNAttendanceCode = "Holiday";
        }
        /// <summary>
        /// Marks the whole day, the forenoon and the afternoon as "Weekly Off".
        /// </summary>
        private static void GetWeeklyOffAttendanceStatus(out string gstrAttendance, out string strFNAttendanceCode,
            out string strANAttendanceCode)
        {
            gstrAttendance = "Weekly Off";
            strANAttendanceCode = "Weekly Off";
            strFNAttendanceCode = "Weekly Off";
        }
        /// <summary>
        /// Turns a TimeSpan into "HH:mm", folding whole days into the hour count. For example, 1
        /// day 2 h 5 min has the text "1.02:05:00". Its part before the dot is 1, which gives 24
        /// hours, plus 2, so the result is "26:05". Seconds and fractions are dropped.
        /// </summary>
        public string GetTotalHours(TimeSpan tsDayHoursMins)
        {
            char sSeparator = '.';
            string[] sArraysStr;
            string sHourMinute = string.Empty;
            string strTime;

            // The separator is '.', which TimeSpan text has before a whole-day part and before
            // fractional seconds.
            strTime = Convert.ToString(tsDayHoursMins);
            sArraysStr = strTime.Split(sSeparator);

            int Hour = 0;

            // The Days check is needed because a span under one day with fractional seconds, such
            // as "02:05:00.5", also splits on the dot. Its first part "02:05:00" would fail
            // Convert.ToInt32.
            if (sArraysStr.Length > 1 && tsDayHoursMins.Days != 0)
            {
                Hour = Convert.ToInt32(sArraysStr[0]);
                Hour *= 24;
            }

            Hour += tsDayHoursMins.Hours;

            // The "00" format pads to at least two digits and keeps longer counts, so 100 hours
            // gives "100:05".
            sHourMinute = Hour.ToString("00") + ":" + tsDayHoursMins.Minutes.ToString("00");
            return sHourMinute;
        }

        /// <summary>
        /// Returns the shift id for the given date. When GetShiftId reports -1, it calls itself
        /// with the previous day in yyyy-MM-dd form and keeps stepping back one day per call until
        /// a day returns something other than -1.
        /// </summary>
        public int GetWeeklyOffShiftId(int inEmployeeId, string inClk_Date, string inEmployee_Code_Id)
        {
            DataTable objDataTable = new DataTable();
            string sSelect = string.Empty;
            string strWeekoff_Ok = string.Empty;
            string month = string.Empty;
            int shiftId = 0;
            shiftId = GetShiftId(inEmployeeId, DateTime.Parse(inClk_Date), inEmployee_Code_Id);
            if (shiftId == -1)
            {
                shiftId = GetWeeklyOffShiftId(inEmployeeId, DateTime.Parse(inClk_Date).AddDays(-1).ToString("yyyy-MM-dd"), inEmployee_Code_Id);
            }
            return shiftId;

        }
        /// <summary>
        /// Works out the total break minutes for the shift that applies on a weekly-off date. The
        /// shift comes from GetWeeklyOffShiftId, and its first detail row supplies the start, end
        /// and three break pairs. Break fields that are null or empty stay "00:00", which
        /// CalculateTotalBreakHours skips. Any exception is logged, and 0 is returned.
        /// </summary>
        public double GetWeeklyOffBreakMins(int inEmployeeId, string inClk_Date, string inEmployee_Code_Id)
        {
            double breakmins = 0;
            try
            {
                int shiftId = 0;
                bool is24HrsShift = false;

                DataTable dtRosterDetails = new DataTable();
                string start_time = string.Empty;
                string end_time = string.Empty;
                string first_break_start_time = "00:00";
                string first_break_endtime = "00:00";
                string second_break_start_time = "00:00";
                string second_break_endtime = "00:00";
                string third_break_start_time = "00:00";
                string third_break_endtime = "00:00";

                shiftId = GetWeeklyOffShiftId(inEmployeeId, inClk_Date, inEmployee_Code_Id);
                dtRosterDetails = GettingShiftDetailsUsingShiftId(shiftId);
                // With no detail row, start_time and end_time stay empty, so the parses below
                // yield midnight on inClk_Date and IsPMAM stays false.
                if (dtRosterDetails.Rows.Count > 0)
                {
                    if (dtRosterDetails.Rows[0]["Shift_StartTime"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_StartTime"]) != string.Empty)
                    {
                        start_time = Convert.ToString(dtRosterDetails.Rows[0]["Shift_StartTime"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_EndTime"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_EndTime"]) != string.Empty)
                    {
                        end_time = Convert.ToString(dtRosterDetails.Rows[0]["Shift_EndTime"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_BreakStartTime1"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakStartTime1"]) != string.Empty)
                    {
                        first_break_start_time = Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakStartTime1"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_BreakEndTime1"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakEndTime1"]) != string.Empty)
                    {
                        first_break_endtime = Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakEndTime1"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_BreakStartTime2"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakStartTime2"]) != string.Empty)
                    {
                        second_break_start_time = Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakStartTime2"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_BreakEndTime2"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakEndTime2"]) != string.Empty)
                    {
                        second_break_endtime = Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakEndTime2"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_BreakStartTime3"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakStartTime3"]) != string.Empty)
                    {
                        third_break_start_time = Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakStartTime3"]);
                    }
                    if (dtRosterDetails.Rows[0]["Shift_BreakEndTime3"] != System.DBNull.Value && Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakEndTime3"]) != string.Empty)
                    {
                        third_break_endtime = Convert.ToString(dtRosterDetails.Rows[0]["Shift_BreakEndTime3"]);
                    }
                    // The 24HrsShift value is read with Convert.ToBoolean, so it must be a
                    // boolean, a number or "True"/"False" text.
                    if (dtRosterDetails.Rows[0]["24HrsShift"] != System.DBNull.Value && dtRosterDetails.Rows[0]["24HrsShift"].ToString() != string.Empty)
                    {
                        is24HrsShift = Convert.ToBoolean(dtRosterDetails.Rows[0]["24HrsShift"]);
                    }
                }
                bool IsPMAM = false;

                DateTime startDateTime = new DateTime();
                DateTime endDateTime = new DateTime();

                // Joins the clock date and the shift time with a space, for example the date
                // followed by " 21:00", so the shift start gets a calendar date.
                string start_date_time = inClk_Date + " " + start_time;
                startDateTime = DateTime.Parse(start_date_time);

                string end_date_time = inClk_Date + " " + end_time;
                endDateTime = DateTime.Parse(end_date_time);
                string s_str_AMPMFlag_shiftsetting = startDateTime.ToString("hh:mm:ss tt");
                string s_str_AMPMFlag_shiftendsetting = endDateTime.ToString("hh:mm:ss tt");

                // Characters 9 and 10 of "hh:mm:ss tt" are the AM/PM designator. A shift from
                // 21:00 to 06:00 gives "09:00:00 PM" and "06:00:00 AM", so it counts as overnight
                // and the end moves to the next day.
                if (s_str_AMPMFlag_shiftsetting.Substring(9, 2) == "PM" && s_str_AMPMFlag_shiftendsetting.Substring(9, 2) == "AM")
                {
                    IsPMAM = true;
                    endDateTime = endDateTime.AddDays(1);
                }
                // A 24-hour shift pushes the end one further day ahead, on top of any overnight
                // shift.
                if (is24HrsShift)
                {
                    endDateTime = endDateTime.AddDays(1);
                }

                // Only the date and the overnight flag go to the break calculation, which does its
                // own date shifting for each break.
                breakmins = CalculateTotalBreakHours(inClk_Date, IsPMAM, first_break_start_time,
                    first_break_endtime, second_break_start_time, second_break_endtime, third_break_start_time, third_break_endtime);

            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : GetWeeklyOffBreakMins; EmployeeId : " + inEmployeeId + "; Date : " + inClk_Date + "; Error : " + ex.ToString());
            }
            return breakmins;

        }
        /// <summary>
        /// Adds up the minutes of up to three breaks on inDate. A pair counts only when both its
        /// ends are non-empty and not "00:00". If parsing or Substring fails, the error is logged
        /// and the minutes summed before the failure are returned.
        /// </summary>
        private double CalculateTotalBreakHours(string inDate,
            bool inIsPMAM, string inFirstBreakStartTime, string inFirstBreakEndTime,
            string inSecondBreakStartTime, string inSecondBreakEndTime, string inThirdBreakStartTime, string inThirdBreakEndTime)
        {
            double dBreakMins = 0;
            try
            {
                TimeSpan tsFirstBreakDiff;
                TimeSpan tsSecondBreakDiff;
                TimeSpan tsThirdBreakDiff;
                tsFirstBreakDiff = new TimeSpan();
                tsSecondBreakDiff = new TimeSpan();
                tsThirdBreakDiff = new TimeSpan();
                // A break that really starts or ends at exactly "00:00" is treated as not
                // configured and adds nothing.
                if (inFirstBreakStartTime != "" && inFirstBreakEndTime != "" && inFirstBreakStartTime != "00:00" && inFirstBreakEndTime != "00:00")
                {
                    DateTime dtmFBStartTime = new DateTime();
                    DateTime dtmFBEndTime = new DateTime();
                    dtmFBStartTime = DateTime.Parse(inDate + " " + inFirstBreakStartTime);
                    dtmFBEndTime = DateTime.Parse(inDate + " " + inFirstBreakEndTime);

                    if (inIsPMAM)
                    {
                        // For an overnight shift, any break time whose characters 6 and 7 read
                        // "AM" is moved to the next day. This assumes times such as "11:30 PM". A
                        // break from "11:30 PM" to "12:30 AM" then counts 60 minutes instead of
                        // minus 1380.
                        if (inFirstBreakStartTime.Substring(6, 2) == "AM")
                        {
                            dtmFBStartTime = dtmFBStartTime.AddDays(1);
                        }
                        if (inFirstBreakEndTime.Substring(6, 2) == "AM")
                        {
                            dtmFBEndTime = dtmFBEndTime.AddDays(1);
                        }
                    }

                    // The difference is not clamped. An end earlier than its start, on a shift
                    // that is not overnight, subtracts minutes from the total.
                    tsFirstBreakDiff = dtmFBEndTime.Subtract(dtmFBStartTime);
                    dBreakMins += tsFirstBreakDiff.TotalMinutes;
                }
                if (inSecondBreakStartTime != "" && inSecondBreakEndTime != "" && inSecondBreakStartTime != "00:00" && inSecondBreakEndTime != "00:00")
                {
                    DateTime dtmSBStartTime = new DateTime();
                    DateTime dtmSBEndTime = new DateTime();
                    dtmSBStartTime = DateTime.Parse(inDate + " " + inSecondBreakStartTime);
                    dtmSBEndTime = DateTime.Parse(inDate + " " + inSecondBreakEndTime);

                    if (inIsPMAM)
                    {
                        if (inSecondBreakStartTime.Substring(6, 2) == "AM")
                        {
                            dtmSBStartTime = dtmSBStartTime.AddDays(1);
                        }
                        if (inSecondBreakEndTime.Substring(6, 2) == "AM")
                        {
                            dtmSBEndTime = dtmSBEndTime.AddDays(1);
                        }
                    }
                    tsSecondBreakDiff = dtmSBEndTime.Subtract(dtmSBStartTime);
                    dBreakMins += tsSecondBreakDiff.TotalMinutes;
                }
                if (inThirdBreakStartTime != "" && inThirdBreakEndTime != "" && inThirdBreakStartTime != "00:00" && inThirdBreakEndTime != "00:00")
                {
                    DateTime dtmTBStartTime = new DateTime();
                    DateTime dtmTBEndTime = new DateTime();
                    dtmTBStartTime = DateTime.Parse(inDate + " " + inThirdBreakStartTime);
                    dtmTBEndTime = DateTime.Parse(inDate + " " + inThirdBreakEndTime);
                    if (inIsPMAM)
                    {
                        if (inThirdBreakStartTime.Substring(6, 2) == "AM")
                        {
                            dtmTBStartTime = dtmTBStartTime.AddDays(1);
                        }
                        if (inThirdBreakEndTime.Substring(6, 2) == "AM")
                        {
                            dtmTBEndTime = dtmTBEndTime.AddDays(1);
                        }
                    }
                    tsThirdBreakDiff = dtmTBEndTime.Subtract(dtmTBStartTime);
                    dBreakMins += tsThirdBreakDiff.TotalMinutes;
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculateTotalBreakHours; Date : " + inDate + "; Error : " + ex.ToString());
            }
            return dBreakMins;
        }
        /// <summary>
        /// The rounding itself is done by Proc_Ta_GettingOTRoundOffValuesForService. This method
        /// passes the overtime minutes, the shift-setting id and the round-off flag, then converts
        /// the RoundedOff column of the first returned row to double.
        /// </summary>
        private double OverTimeRoundOff(double inOvertimeMins, long inShiftSettingId, string inIsOTRoundOff)
        {
            DataTable dtblData = new DataTable();
            string strFlag = string.Empty;
            try
            {
                OleDbParameter prmShiftSettingId = new OleDbParameter("@inShiftSettingId", inShiftSettingId);
                OleDbParameter prmOvertimeMins = new OleDbParameter("@inOvertimeMins", inOvertimeMins);
                OleDbParameter prmIsOTRoundOff = new OleDbParameter("@inIsOTRoundOff", inIsOTRoundOff);

                OleDbParameter[] prmSelect ={
											prmShiftSettingId,
											prmOvertimeMins,
											prmIsOTRoundOff
										};

               
                    dtblData = objDatafunction.SelectDatas(prmSelect, "Proc_Ta_GettingOTRoundOffValuesForService");

            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Proc.Name:Proc_Ta_GettingOTRoundOffValuesForService(" + inShiftSettingId + "," + inOvertimeMins + "," + inIsOTRoundOff + "); Error : " + ex.ToString());
            }
            return Convert.ToDouble(dtblData.Rows[0]["RoundedOff"]);
        }
        /// <summary>
        /// Decides whether flexible hours apply. Mode 1 (global) always allows them. Mode 2
        /// (employee-wise) allows them only when the employee flag is exactly "True", and the match
        /// is case-sensitive. Any other mode, or any other flag text, gives false.
        /// </summary>
        public bool AllowFlexibleHours(int inFlexibleFlag, string IsEmployeewiseFlexiHours)
        {
            if (inFlexibleFlag == 1) // Globalwise
            {
                return true;
            }
            else if (inFlexibleFlag == 2) // EmployeeWise
            {
                if (IsEmployeewiseFlexiHours == "True")
                {
                    return true;
                }
                else if (IsEmployeewiseFlexiHours == "False")
                {
                    return false;
                }
            }
            else //Flexible Hrs - OFF
            {
                return false;
            }
            return false;
        }
        /// <summary>
        /// Returns the physical minutes from Proc_TA_CalculatePhysicalWorkHoursForService (first
        /// column of the first row) plus the on-duty minutes. For example, 420 physical and 45
        /// on-duty give 465. If the procedure fails, the physical part stays 0 but the on-duty
        /// minutes are still added.
        /// </summary>
        public double CalculatePhysicalWorkHours(string inSwipeCardNo, string Date)
        {
            DataTable dtblPhysicalHrsMins = new DataTable();
            string strFlag = string.Empty;
            string sSelect = string.Empty;
            double physicalMins = 0;
            OleDbParameter prmSwipeCardNo;
            OleDbParameter prmDate;
            double onDutyMins;
            try
            {
                prmSwipeCardNo = new OleDbParameter("@inSwipeCardNo", inSwipeCardNo);
                prmDate = new OleDbParameter("@Date", Date);

                OleDbParameter[] prmSelect ={
											prmSwipeCardNo,prmDate
										};

               
                    dtblPhysicalHrsMins = objDatafunction.SelectDatas(prmSelect, "Proc_TA_CalculatePhysicalWorkHoursForService");

                    if (dtblPhysicalHrsMins.Rows.Count > 0)
                    {
                        physicalMins = Convert.ToDouble(dtblPhysicalHrsMins.Rows[0][0]);
                    }

            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculatePhysicalWorkHours; SwipeCardNo : " + inSwipeCardNo + "; Date : " + Date + "; Error : " + ex.Message);
            }
            onDutyMins = CalculateOnDutyWorkHours(inSwipeCardNo, Date);
            // The sum is also formatted through ConvertMinutesToHoursMins into strFlag, but the
            // caller receives the numeric minutes.
            strFlag = ConvertMinutesToHoursMins(physicalMins + onDutyMins);
            return (physicalMins + onDutyMins);
        }
        /// <summary>
        /// Adds up on-duty minutes for one card and date. It reads the non-void clock rows in
        /// clk_id order and looks at consecutive pairs. When a row's out punch is "In Duty" and the
        /// next row's in punch is "Out Duty", the gap from that out time to that in time is
        /// counted. Errors are logged, and the total reached so far is returned.
        /// </summary>
        public double CalculateOnDutyWorkHours(string inSwipeCardNo, string Date)
        {
            DataTable dtblTimeCheckClockData = new DataTable();
            string strFlag = string.Empty;
            string sSelect = string.Empty;
            double onDutyMins = 0;
            try
            {
                sSelect = "SELECT Clk_InDate,Clk_InTime,Clk_OutDate,Clk_OutTime,Clk_InPunchType, clk_outpunchtype " +
                    "FROM TA_Tbl_ClockDetails " +
                    "WHERE Clk_EmpId = '" + (inSwipeCardNo ?? string.Empty).Replace("'", "''") + "' " +
                    "AND Clk_Date = '" + (Date ?? string.Empty).Replace("'", "''") + "' AND IsVoid = 0 order by clk_id";

                dtblTimeCheckClockData = objDatafunction.ExeQuery(sSelect, "TA_Tbl_ClockDetails");

                if (dtblTimeCheckClockData.Rows.Count > 0)
                {
                    for (int j = 0; j < dtblTimeCheckClockData.Rows.Count; j++)
                    {
                        if (dtblTimeCheckClockData.Rows[j]["Clk_InDate"] != System.DBNull.Value && dtblTimeCheckClockData.Rows[j]["Clk_InTime"] != System.DBNull.Value)
                        {
                            if (dtblTimeCheckClockData.Rows[j]["Clk_InDate"].ToString() != string.Empty && dtblTimeCheckClockData.Rows[j]["Clk_InTime"].ToString() != string.Empty)
                            {
                                if (dtblTimeCheckClockData.Rows[j]["Clk_InPunchType"].ToString() != string.Empty && dtblTimeCheckClockData.Rows[j]["Clk_InPunchType"].ToString() == "Out Duty")
                                {
                                    // The first row is never counted because it has no earlier row
                                    // to supply the out time.
                                    if (j != 0)
                                    {
                                        if (dtblTimeCheckClockData.Rows[j - 1]["Clk_OutDate"] != System.DBNull.Value && dtblTimeCheckClockData.Rows[j - 1]["Clk_OutTime"] != System.DBNull.Value && dtblTimeCheckClockData.Rows[j - 1]["Clk_OutPunchType"].ToString() == "In Duty")
                                        {
                                            if (dtblTimeCheckClockData.Rows[j - 1]["Clk_OutDate"].ToString() != string.Empty && dtblTimeCheckClockData.Rows[j - 1]["Clk_OutTime"].ToString() != string.Empty)
                                            {
                                                // Each date is set to yyyy-MM-dd and each time is
                                                // cut to the short time format, so seconds are
                                                // dropped before subtracting. An out at 11:00
                                                // followed by an in at 12:30 adds 90 minutes.
                                                string startDate = DateTime.Parse(dtblTimeCheckClockData.Rows[j]["Clk_InDate"].ToString()).ToString("yyyy-MM-dd") + " " + DateTime.Parse(dtblTimeCheckClockData.Rows[j]["Clk_InTime"].ToString()).ToShortTimeString();
                                                string endDate = DateTime.Parse(dtblTimeCheckClockData.Rows[j - 1]["Clk_OutDate"].ToString()).ToString("yyyy-MM-dd") + " " + DateTime.Parse(dtblTimeCheckClockData.Rows[j - 1]["Clk_OutTime"].ToString()).ToShortTimeString();
                                                DateTime firstDate1 = DateTime.Parse(startDate);
                                                DateTime firstDate2 = DateTime.Parse(endDate);
                                                onDutyMins += double.Parse(firstDate1.Subtract(firstDate2).TotalMinutes.ToString());
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculateOnDutyWorkHours; SwipeCardNo : " + inSwipeCardNo + "; Date : " + Date + "; Error : " + ex.Message);
            }
            return onDutyMins;
        }
        /// <summary>
        /// Returns the minutes the employee should work that day. A first-session leave keeps only
        /// the second half, a second-session leave keeps only the first half, and a full-day leave
        /// keeps none. Permission minutes are then subtracted. The result depends only on the
        /// half-day minutes, LeaveDay and permissionMins.
        /// </summary>
        public double CalculateSupposedToWorkHours(TimeSpan ShiftWorkHrs, double inFirstHalfMins, double inSecondHalfMins, string LeaveDay, double permissionMins)
        {
            double dSupposedToWorkMins = 0;

            dSupposedToWorkMins = inFirstHalfMins + inSecondHalfMins;

            switch (LeaveDay)
            {
                case "First Session":
                    dSupposedToWorkMins = inSecondHalfMins;
                    break;
                case "Second Session":
                    dSupposedToWorkMins = inFirstHalfMins;
                    break;
                case "Full Day":
                    dSupposedToWorkMins = 0;
                    break;
                default:
                    dSupposedToWorkMins = inFirstHalfMins + inSecondHalfMins;
                    break;
            }
            // No floor at zero is applied. Halves of 240 and 240 with a "First Session" leave and
            // 30 permission minutes give 210, and "Full Day" with 30 permission minutes gives -30.
            return dSupposedToWorkMins - permissionMins;
        }
        /// <summary>
        /// Returns how late the first punch-in was. A reference start is chosen, a grace period is
        /// added to it, and lateness is measured from the reference, not from the end of the grace
        /// period. As a side effect it clears and then sets the strLeaveDay field, which
        /// UpdateAttendance_Absent reads later. Failures in the permission or leave lookups are
        /// logged and processing continues. Any other failure returns a zero TimeSpan.
        /// </summary>
        public TimeSpan CalculateLateEntry(string inEmployeeCodeId, DateTime dtmDate, string inActualShfInTime, string inShftGraceInTime,
            string inSecondHalfStartTime, TimeSpan tsFirstInTime, DateTime dtmFirstInDateTime, string strDate)
        {
            TimeSpan tsLateDiffHoursMins = new TimeSpan();
            try
            {
                strLeaveDay = string.Empty;
                string strLateEntry = string.Empty;
                DataTable dtblPermissions = new DataTable();
                try
                {
                    dtblPermissions = CheckPermissionAppliedorNot(inEmployeeCodeId, dtmDate);
                    DateTime permissionFromTime = new DateTime();
                    DateTime permissionToTime = new DateTime();

                    if (dtblPermissions.Rows.Count > 0)
                    {
                        permissionFromTime = DateTime.Parse(dtblPermissions.Rows[0]["Permission_FromTime"].ToString());
                        permissionToTime = DateTime.Parse(dtblPermissions.Rows[0]["Permission_ToTime"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : CalculateLateEntry(Permission) ; EmployeeCodeId : " + inEmployeeCodeId + "; Date : " + dtmDate + "; Error : " + ex.ToString());
                }
                DataTable dtblLeave = new DataTable();
                try
                {
                    dtblLeave = CheckLeaveAppliedorNot(inEmployeeCodeId, dtmDate);
                    if (dtblLeave.Rows.Count > 0)
                    {
                        // CheckLeave turns the first leave row's date range and sessions into a
                        // session text for dtmDate, such as "First Session" or "Full Day".
                        strLeaveDay = CheckLeave(dtmDate, dtblLeave.Rows[0]["Leave_FromDate"].ToString(),
                            dtblLeave.Rows[0]["Leave_ToDate"].ToString(), dtblLeave.Rows[0]["Leave_SessionFrom"].ToString(),
                            dtblLeave.Rows[0]["Leave_SessionTo"].ToString());
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : CalculateLateEntry(Leave) ; EmployeeCodeId : " + inEmployeeCodeId + "; Date : " + dtmDate + "; Error : " + ex.ToString());
                }

                strLateEntry = string.Empty;

                // With forenoon leave, lateness is measured from the start of the second half
                // instead of the shift start.
                if (strLeaveDay == "First Session")
                {
                    strLateEntry = inSecondHalfStartTime;
                }

                if (strLateEntry == string.Empty)
                {
                    if (dtblPermissions.Rows.Count > 0)
                    {
                        DateTime dtmActualShfStTime = new DateTime();
                        string s = dtmDate.ToString("yyyy-MM-dd") + " " + inActualShfInTime;
                        dtmActualShfStTime = DateTime.Parse(s);
                        // The permission window bounds come from the fields
                        // dtmPermissionFromDateTime and dtmPermissionToDateTime, which this method
                        // reads but does not set. When the shift start lies inside that window,
                        // the permission end time becomes the reference.
                        if (dtmActualShfStTime >= dtmPermissionFromDateTime && dtmActualShfStTime <= dtmPermissionToDateTime)
                        {
                            strLateEntry = DateTime.Parse(dtblPermissions.Rows[0]["Permission_ToTime"].ToString()).ToShortTimeString();
                        }
                        else
                        {
                            strLateEntry = inActualShfInTime;
                        }
                    }
                    else
                    {
                        strLateEntry = inActualShfInTime;
                    }
                }
                // ActualShiftInTime
                TimeSpan tsactShftIntime = DateTime.Parse(strLateEntry).TimeOfDay;
                // Grace Period
                TimeSpan tsShiftGraceIn = new TimeSpan();
                DateTime dtmActualShftStTime;
                DateTime tmpdtmACtualStTime;
                // The grace text is parsed as a time of day and added as a duration, so "00:15"
                // adds 15 minutes. With a 09:00 start, the cutoff is 09:15.
                tsShiftGraceIn = tsactShftIntime.Add(DateTime.Parse(inShftGraceInTime).TimeOfDay);
                dtmActualShftStTime = DateTime.Parse(strDate + " " + tsactShftIntime.ToString());
                tmpdtmACtualStTime = DateTime.Parse(strDate + " " + tsShiftGraceIn.ToString());
                tsFirstInTime = DateTime.Parse(tsFirstInTime.ToString().Substring(0, 5)).TimeOfDay;
                // The comparison is strict, so a punch at exactly the cutoff is not late. A punch
                // at 09:20 with a 09:00 start and 15 minutes of grace returns 20 minutes, while
                // 09:10 returns zero.
                if (dtmFirstInDateTime > tmpdtmACtualStTime)
                {
                    //Late Mins
                    tsLateDiffHoursMins = dtmFirstInDateTime.Subtract(dtmActualShftStTime);
                    strLateEntry = GetTotalHours(tsLateDiffHoursMins);
                }
                if (strLateEntry == string.Empty)
                {
                    strLateEntry = "00:00";
                }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : CalculateLateEntry ; EmployeeCodeId : " + inEmployeeCodeId + "; Date : " + dtmDate + "; Error : " + ex.ToString());
            }
            return tsLateDiffHoursMins;

        }
        /// <summary>
        /// Passes the employee code and date to Proc_Ta_ResetBonusLeaveForService. Errors are
        /// logged and not rethrown, so the caller cannot tell whether the reset ran.
        /// </summary>
        public void ResetBonusLeave(string Employee_Code_Id, DateTime dtmDate)
        {
            string strSql = string.Empty;
            try
            {

                OleDbParameter prmEmployee_Code_Id = new OleDbParameter("@Employee_Code_Id", Employee_Code_Id);
                OleDbParameter prmdtmDate = new OleDbParameter("@dtmDate", dtmDate);


                OleDbParameter[] prmSelect ={
											prmEmployee_Code_Id,prmdtmDate
										};

                
                    objDatafunction.SP_Execute(prmSelect, "Proc_Ta_ResetBonusLeaveForService");
                
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "function : ResetBonusLeave ; EmployeeCodeId : " + Employee_Code_Id + "; Date : " + dtmDate + "; Error : " + ex.ToString());
            }
        }
        /// <summary>
        /// Looks up the level id for a clock employee id and date through
        /// Proc_Ta_GetLevelIdForService. The result is stored in the shared field gstrCompanyId,
        /// which is set to "0" at the start of each call and keeps the returned text afterwards.
        /// </summary>
        public string GetLevelId(string inClk_EmpId, string inClk_Date)
        {
            gstrCompanyId = "0";
            try
            {
                DataTable objDataTable = new DataTable();

                OleDbParameter prmClk_EmpId = new OleDbParameter("@inClk_EmpId", inClk_EmpId);
                OleDbParameter prmClk_Date = new OleDbParameter("@inClk_Date", inClk_Date);


                OleDbParameter[] prmSelect ={
											prmClk_EmpId,
											prmClk_Date
										};

               
                    objDataTable = objDatafunction.SelectDatas(prmSelect, "Proc_Ta_GetLevelIdForService");

                    if (objDataTable.Rows.Count != 0)
                    {
                        // The first column of the first row is kept as the id; with no rows or on
                        // error "0" is returned.
                        gstrCompanyId = Convert.ToString(objDataTable.Rows[0][0]);
                    }
                    else
                    {
                        gstrCompanyId = "0";
                    }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : GetLevelId(Proc.Name : Proc_Ta_GetLevelIdForService(" + inClk_EmpId + "," + inClk_Date + "); Error : " + ex.ToString());
            }
            return gstrCompanyId;
        }
        /// <summary>
        /// Converts the text from GetLevelId to an int without calling the LevelId overload below.
        /// A result that is not numeric makes Convert.ToInt32 throw to the caller.
        /// </summary>
        public int GetCompanyId(string inClk_EmpId, string inClk_Date)
        {
            int intCompanyId = 0;
            intCompanyId = Convert.ToInt32(GetLevelId(inClk_EmpId, inClk_Date));
            return intCompanyId;
        }
        /// <summary>
        /// Maps a level id to a company id through Proc_Ta_GetCompanyIdForService, using the Id
        /// column of the first row. The shared field gintCompanyId is reset to 0 on each call and
        /// holds the result afterwards.
        /// </summary>
        public int GetCompanyId(int LevelId)
        {
            gintCompanyId = 0;
            try
            {
                DataTable dtblLevelManagement = new DataTable();

                OleDbParameter prmLevelId = new OleDbParameter("@LevelId", LevelId);

                OleDbParameter[] prmSelect ={
											prmLevelId
										};

               
                    dtblLevelManagement = objDatafunction.SelectDatas(prmSelect, "Proc_Ta_GetCompanyIdForService");

                    if (dtblLevelManagement.Rows.Count > 0)
                    {
                        // Without a matching row or on error, 0 is returned.
                        gintCompanyId = int.Parse(Convert.ToString(dtblLevelManagement.Rows[0]["Id"]));
                    }
            }
            catch (Exception ex)
            {
                WriteErrorToEventLog("DataProcess", "Function : GetCompanyId ; LevelId : " + LevelId + " ; Error : " + ex.ToString());
            }
            return gintCompanyId;
        }
    }
}
