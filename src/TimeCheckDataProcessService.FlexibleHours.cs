/*
 * Builds one employee's processed attendance record for one date under a flexible-hours rule and
 * writes it to TA_Tbl_ProcessedData through a stored procedure. The single method gathers its
 * inputs in a fixed order: the date, shift, holiday, applied leave, then the first-in and last-out
 * punches. The holiday lookup logs and carries on when it fails, while the shift, leave and punch
 * lookups log and return, so no UPDATE is sent for that record. With both punches it works out
 * late-in, early-out, late exit, expected hours, overtime and half-day codes; with one punch it
 * writes an absent-style row; with none it hands the record to UpdateAttendance_PunchesNotAvailed.
 * Every path that is not cut short ends with the off-day and holiday attendance update.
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
        /// Every flag-like string parameter (inOT_Eligible, InCompoffEligible,
        /// inIsHalfDayAttendance, inIsOTRoundOff) is tested against the text "True"
        /// (bool.TrueString), so any other value, including "true" in lower case or null, counts as
        /// off. The four int switches (lateEntryCalc, earlyOutCalc, EarlyEntryCalc, lateExitCalc)
        /// turn a feature on only when they equal 1. inShftWeekOffOverTime and inShftHolyOverTime
        /// are multipliers applied to the physical minutes worked on weekly offs and holidays. The
        /// method returns nothing; its result is the row it updates, keyed by inProcess_Rec_ID.
        /// </summary>
        private void FlexibleHoursCalculation(long inProcess_Rec_ID, int inEmployee_Id, string inEmployee_Code_Id, string inDate, string inInTime,
            string inOT_Eligible, string inStatus, double inShftWeekOffOverTime, double inShftHolyOverTime, string inHolidayOnWeeklyOff, long inShiftSettingsId
            , string inIsOTRoundOff, string inIsHalfDayAttendance, string levelId, string InCompoffEligible, int lateEntryCalc, int earlyOutCalc, int EarlyEntryCalc, int lateExitCalc)
        {
            // These two flags turn true only when the matching punch string is parsed without
            // error. The one-punch branch uses them to compute late-in only when an in punch
            // exists and no out punch does.
            bool blnInTime = false; bool blnOutTime = false;
            bool bln24Shift = false;
            // FN holds the first-half code and AN the second-half code, as the leave handling
            // below shows: a "First half" session sets FN and a "Second half" session sets AN.
            // Both start as "Absent" and are overwritten in turn by holiday, leave, weekly-off and
            // present/absent logic, so the last step to run decides the stored value.
            string strAttendance = string.Empty; string strFNAttendanceCode = "Absent";
            string strANAttendanceCode = "Absent";
            // These "HH:mm" strings stay "00:00" unless the shift row supplies them. They are
            // later read with TimeSpan.Parse into minutes, so "04:00" becomes 240, which drives
            // the half-day test and the expected-hours calculation.
            string strFirstHalfWorkingHours = "00:00"; string strSecondHalfWorkingHours = "00:00";
            int intYearSettingId = 0; string strLeaveCode = string.Empty; double dblPermissionMins = 0.00;
            DateTime dtmCurrentDate = default(DateTime);

            // The shift's total working hours are carried as a DateTime whose time of day is the
            // duration (for example 08:30 for eight and a half hours). Leave, permission and
            // closing-time rules below shrink it, and its Hour and Minute end up in the WorkHrs
            // column.
            DateTime dtShiftWorkingHours = default(DateTime);

            try
            {
                // DateTime.Parse uses the current culture. A date that cannot be parsed jumps to
                // the outer catch, which logs the error and writes nothing for this record.
                dtmCurrentDate = DateTime.Parse(inDate);
                intYearSettingId = GetYearSettingId(dtmCurrentDate);
                int intShiftId = 0;
                // A shift id of -1 is treated as a weekly off throughout the method: it skips the
                // shift-hour read, selects the week-off overtime rate and makes the "Weekly Off"
                // label. Only ids above 0 go through the present/absent logic.
                intShiftId = GetShiftId(inEmployee_Id, dtmCurrentDate, inEmployee_Code_Id);
                int intAdditionalWeekOff = 0;
                // This value is passed only to UpdateAttendance_PunchesNotAvailed. The two-punch
                // branch looks up the additional week off again instead of reusing it.
                intAdditionalWeekOff = CheckAdditionalWeekOff(dtmCurrentDate, inEmployee_Code_Id);
                DataTable dtShiftData = new DataTable();
                string strShiftEffectiveHours = "00:00"; bool isWeeklyOffHoursCalculated = false; string strHoliday = string.Empty;
                // Despite its name, strHoliday is the processing date as "yyyy-MM-dd". It is used
                // for the holiday check, as the key for the punch and physical-hours lookups, and
                // as the date prefix when shift, grace and closing times are turned into full
                // date-times.
                strHoliday = dtmCurrentDate.ToString("yyyy-MM-dd");

                int intHolidayId = 0;
                try
                {
                    // A non-zero id marks the date as a holiday for this employee and sets both
                    // half-day codes to "Holiday". If the lookup throws, the error is logged and
                    // intHolidayId stays 0, so the day is processed as an ordinary working day.
                    intHolidayId = CheckHoliday(strHoliday, inEmployee_Id);
                    if (intHolidayId != 0)
                    {
                        strANAttendanceCode = "Holiday";
                        strFNAttendanceCode = "Holiday";
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Holiday); ProcessRecID : " + inProcess_Rec_ID
                    + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                }

                try
                {
                    // Shift details are fetched even on a holiday or weekly off, because later
                    // code still reads grace, break and half-day columns from row 0. The total
                    // working hours and the 24-hour flag, however, are read only when the day is
                    // neither a holiday nor a weekly off; otherwise dtShiftWorkingHours keeps its
                    // default zero time.
                    dtShiftData = GettingShiftDetailsUsingShiftId(intShiftId);

                    if ((intHolidayId == 0) && (intShiftId != -1))
                    {
                        if (dtShiftData.Rows.Count > 0)
                        {
                            if ((dtShiftData.Rows[0]["Shift_TotalWorkingHours"] != System.DBNull.Value)
                                && (Convert.ToString(dtShiftData.Rows[0]["Shift_TotalWorkingHours"]) != string.Empty))
                            {
                                // Convert.ToDateTime on a value such as "08:00" yields a date-time
                                // at 08:00. Only the time-of-day part is used later, so the date
                                // part does not matter.
                                dtShiftWorkingHours = Convert.ToDateTime(dtShiftData.Rows[0]["Shift_TotalWorkingHours"]);
                            }
                            if ((dtShiftData.Rows[0]["24HrsShift"] != System.DBNull.Value)
                                && (dtShiftData.Rows[0]["24HrsShift"].ToString() != string.Empty))
                            {
                                // A true 24HrsShift flag makes the shift end one day after its
                                // start wherever the end date-time is built below.
                                bln24Shift = Convert.ToBoolean(dtShiftData.Rows[0]["24HrsShift"]);
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Shift); ProcessRecID : " + inProcess_Rec_ID
                   + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    // Without shift data none of the timing rules can run, so the method stops
                    // here and the processed row is left as it was.
                    return;
                }

                // strLeaveDay is assigned without a local declaration, so it is a member of the
                // class and is shared with any other method that reads it. It is reset here so
                // that a leave left over from an earlier record cannot affect this one. The code
                // below compares it with "Full Day", "First Session" and "Second Session".
                strLeaveDay = "";
                string strLeaveType = string.Empty; string strShortLeaveType = string.Empty;
                DataTable dtLeaveAppliedDetails = new DataTable();
                try
                {
                    dtLeaveAppliedDetails = CheckLeaveAppliedorNot(inEmployee_Code_Id, dtmCurrentDate);
                    if (dtLeaveAppliedDetails.Rows.Count > 0)
                    {
                        // Each applied-leave row can set one or both half-day codes. A later row
                        // overwrites strLeaveDay, strLeaveType and strLeaveCode, but a code that
                        // it does not touch keeps the value an earlier row gave it. For example, a
                        // first-half row followed by a second-half row leaves both halves labelled
                        // with leave.
                        for (int i = 0; i < dtLeaveAppliedDetails.Rows.Count; i++)
                        {
                            strLeaveDay = CheckLeave(dtmCurrentDate, dtLeaveAppliedDetails.Rows[i]["Leave_FromDate"].ToString(), dtLeaveAppliedDetails.Rows[i]["Leave_ToDate"].ToString(), dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"].ToString(), dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"].ToString());
                            strLeaveType = GetLeaveCategory(dtLeaveAppliedDetails.Rows[i]["Type"].ToString());
                            // For the "Leave" category the label comes from the leave type's short
                            // name, found through LeaveType_id. For any other category the
                            // category text itself becomes the label.
                            if (strLeaveType != string.Empty && strLeaveType == "Leave")
                            {
                                // A LeaveType_id that is null or not numeric makes int.Parse
                                // throw. The catch below then logs the error and returns without
                                // updating the record.
                                if (int.Parse(Convert.ToString(dtLeaveAppliedDetails.Rows[i]["LeaveType_id"])) > 0)
                                {
                                    strShortLeaveType = GetLeaveType(int.Parse(Convert.ToString(dtLeaveAppliedDetails.Rows[i]["LeaveType_id"])));
                                    // The sessions are mapped as follows: First half to Second
                                    // half labels both halves, First half to First half labels
                                    // only FN, and Second half to Second half labels only AN. Any
                                    // other pair, such as Second half to First half, leaves both
                                    // codes unchanged.
                                    if (Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"]) == "First half" &&
                                        Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"]) == "Second half")
                                    {
                                        strFNAttendanceCode = strANAttendanceCode = strShortLeaveType;
                                    }
                                    else if (Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"]) == "First half" &&
                                       Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"]) == "First half")
                                    {
                                        strFNAttendanceCode  = strShortLeaveType;
                                    }
                                    else if (Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"]) == "Second half" &&
                                         Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"]) == "Second half")
                                    {
                                        strANAttendanceCode = strShortLeaveType;
                                    }
                                }

                            }
                            else
                            {
                                if (Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"]) == "First half" &&
                                    Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"]) == "Second half")
                                {
                                    strFNAttendanceCode = strANAttendanceCode = strLeaveType;
                                }
                                else if (Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"]) == "First half" &&
                                   Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"]) == "First half")
                                {
                                    strFNAttendanceCode = strLeaveType;
                                }
                                else if (Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionFrom"]) == "Second half" &&
                                     Convert.ToString(dtLeaveAppliedDetails.Rows[i]["Leave_SessionTo"]) == "Second half")
                                {
                                    strANAttendanceCode = strLeaveType;
                                }
                            }
                            // The stored LeaveCode is the short type name for the "Leave" category
                            // and the category text otherwise. Since this runs for every row, the
                            // last leave row decides it.
                            strLeaveCode = (strLeaveType == "Leave" ? strShortLeaveType : strLeaveType);
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Leave); ProcessRecID : " + inProcess_Rec_ID
                    + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }
                // These defaults are what the UPDATE writes whenever the related calculation is
                // switched off or does not apply.
                string strLateIn = "00:00"; string strEarlyOut = "00:00";
                string strinTimeString = string.Empty; string strOutTimeString = string.Empty;
                string strLateExitHours = "00:00";

                // dblDaysToWork starts at a full day and drops to 0.5 for a half-session leave. It
                // is written as TotalDays, and the two-punch path stores 0 in place of any
                // negative value.
                double dblDaysToWork = 1.0; double dblLateInMins = 0; double dblEarlyOutMins = 0.0; double dblLateExitMins = 0;
                string strOutTime = string.Empty; string strPunch = string.Empty; string strAttpunch = string.Empty;
                string strOutpunch = string.Empty; string strInDate = string.Empty; string strOutDate = string.Empty;
                DateTime dtInTimePunch = default(DateTime); DateTime dtOutTimePunch = default(DateTime);
                // "Y" marks the date as a holiday. It turns off the late-in, early-out, late-exit
                // and extra-hour logic and makes the one-punch path label both halves "Holiday".
                string strPunchTypes = "N";
                string strSecondHalfStart = string.Empty; string strFirstHalfEndTime = string.Empty;
                try
                {
                    // GetFirstIn returns a date-time string, or an empty string when there is no
                    // in punch. The time and date are stored as culture-dependent short strings,
                    // for example "9:05 AM", and the exact punch is kept in dtInTimePunch for
                    // minute comparisons.
                    strPunch = GetFirstIn(inEmployee_Code_Id, strHoliday); strAttpunch = GetFirstInPunchType(inEmployee_Code_Id, strHoliday);
                    if (strPunch != string.Empty) { dtInTimePunch = DateTime.Parse(strPunch); strinTimeString = dtInTimePunch.ToShortTimeString(); strInDate = dtInTimePunch.ToShortDateString(); blnInTime = true; }

                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(GetFirstIn); ProcessRecID : " + inProcess_Rec_ID
                    + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }

                try
                {
                    // The last out punch is fetched with the shift id, and its punch type is
                    // fetched separately. An empty result leaves blnOutTime false and
                    // strOutTimeString empty, which sends the record to the one-punch branch if an
                    // in punch exists.
                    strOutTime = GetLastOut(inEmployee_Code_Id, strHoliday, intShiftId); strOutpunch = GetLastOutPunchType(inEmployee_Code_Id, strHoliday);
                    if (strOutTime != string.Empty)
                    { dtOutTimePunch = DateTime.Parse(strOutTime); strOutTimeString = dtOutTimePunch.ToShortTimeString(); strOutDate = dtOutTimePunch.ToShortDateString(); blnOutTime = true; }

                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(GetLastOut); ProcessRecID : " + inProcess_Rec_ID
                    + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }

                // At least one punch exists in this branch. When both are missing, the else at the
                // end hands the record to UpdateAttendance_PunchesNotAvailed.
                if ((strPunch != string.Empty) || (strOutTime != string.Empty))
                {
                    TimeSpan In_Time_Span = new TimeSpan();
                    TimeSpan Out_Time_Span = new TimeSpan();
                    if (strinTimeString != string.Empty)
                    {
                        // The short time string is parsed back so the in punch becomes a time of
                        // day with no date, which the one-punch late-entry calculation takes as an
                        // argument.
                        DateTime dtin_time = DateTime.Parse(strinTimeString.ToString());
                        In_Time_Span = dtin_time.TimeOfDay;
                    }
                    if (strOutTimeString != string.Empty)
                    {
                        DateTime dtout_time = DateTime.Parse(strOutTimeString.ToString());
                        Out_Time_Span = dtout_time.TimeOfDay;
                    }
                    // Each of these values is replaced by the matching shift column only when that
                    // column is non-null and non-empty. strMinOTHrs holds Shift_MinTimeOT, and
                    // strMinWorkingHours, despite its name, holds Shift_MaxTimeOT.
                    string strGraceTimeIn = "00:00"; string strGraceTimeOut = "00:00";
                    string strMinOTHrs = "00:00"; string strMinWorkingHours = "00:00";
                    string strBreakStart1 = "00:00"; string strBreakEnd1 = "00:00"; string strBreakStart2 = "00:00";
                    string strBreakEnd2 = "00:00"; string strBreakStart3 = "00:00"; string strBreakEnd3 = "00:00";
                    double dblMorningOTHrs = 0.0; double _dblHoursDiff = 0.0; int intMax_Hours = 0; int intMax_Minutes = 0;
                    string strShift_BeginTime = string.Empty; string strEndTime = string.Empty; bool blnNormalShift = true;
                    // All shift settings come from row 0 only. An empty table leaves every default
                    // in place, and the later code that reads row 0 directly would then throw into
                    // an enclosing catch.
                    if (dtShiftData.Rows.Count > 0)
                    {
                        if ((dtShiftData.Rows[0]["Shift_TotalWorkingHours"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_TotalWorkingHours"]) != string.Empty))
                        {
                            intMax_Hours = dtShiftWorkingHours.Hour; intMax_Minutes = dtShiftWorkingHours.Minute;
                        }
                        if ((dtShiftData.Rows[0]["Shift_StartTime"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_StartTime"]) != string.Empty))
                        {
                            strShift_BeginTime = Convert.ToString(dtShiftData.Rows[0]["Shift_StartTime"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_EndTime"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_EndTime"]) != string.Empty))
                        {
                            strEndTime = Convert.ToString(dtShiftData.Rows[0]["Shift_EndTime"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_BreakStartTime1"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_BreakStartTime1"]) != string.Empty))
                        {
                            strBreakStart1 = Convert.ToString(dtShiftData.Rows[0]["Shift_BreakStartTime1"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_BreakEndTime1"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_BreakEndTime1"]) != string.Empty))
                        {
                            strBreakEnd1 = Convert.ToString(dtShiftData.Rows[0]["Shift_BreakEndTime1"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_BreakStartTime2"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_BreakStartTime2"]) != string.Empty))
                        {
                            strBreakStart2 = Convert.ToString(dtShiftData.Rows[0]["Shift_BreakStartTime2"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_BreakEndTime2"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_BreakEndTime2"]) != string.Empty))
                        {
                            strBreakEnd2 = Convert.ToString(dtShiftData.Rows[0]["Shift_BreakEndTime2"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_BreakStartTime3"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_BreakStartTime3"]) != string.Empty))
                        {
                            strBreakStart3 = Convert.ToString(dtShiftData.Rows[0]["Shift_BreakStartTime3"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_BreakEndTime3"] != System.DBNull.Value)
                              && (Convert.ToString(dtShiftData.Rows[0]["Shift_BreakEndTime3"]) != string.Empty))
                        {
                            strBreakEnd3 = Convert.ToString(dtShiftData.Rows[0]["Shift_BreakEndTime3"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_GraceInTime"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_GraceInTime"]) != string.Empty))
                        {
                            strGraceTimeIn = Convert.ToString(dtShiftData.Rows[0]["Shift_GraceInTime"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_GraceOutTime"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_GraceOutTime"]) != string.Empty))
                        {
                            strGraceTimeOut = Convert.ToString(dtShiftData.Rows[0]["Shift_GraceOutTime"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_WorkingDay_OverTime"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_WorkingDay_OverTime"]) != string.Empty))
                        {
                            dblMorningOTHrs = Convert.ToDouble(dtShiftData.Rows[0]["Shift_WorkingDay_OverTime"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_MinTimeOT"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_MinTimeOT"]) != string.Empty))
                        {
                            strMinOTHrs = Convert.ToString(dtShiftData.Rows[0]["Shift_MinTimeOT"]);
                        }
                        if ((dtShiftData.Rows[0]["shift_FirstHalf_EndTime"] != System.DBNull.Value)
                           && (Convert.ToString(dtShiftData.Rows[0]["shift_FirstHalf_EndTime"]) != string.Empty))
                        {
                            strFirstHalfEndTime = Convert.ToString(dtShiftData.Rows[0]["shift_FirstHalf_EndTime"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_SecondHalf_StartTime"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_SecondHalf_StartTime"]) != string.Empty))
                        {
                            strSecondHalfStart = Convert.ToString(dtShiftData.Rows[0]["Shift_SecondHalf_StartTime"]);
                        }

                        if ((dtShiftData.Rows[0]["Shift_MaxTimeOT"] != System.DBNull.Value)
                            && (Convert.ToString(dtShiftData.Rows[0]["Shift_MaxTimeOT"]) != string.Empty))
                        {
                            strMinWorkingHours = Convert.ToString(dtShiftData.Rows[0]["Shift_MaxTimeOT"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_FirstHalfWorkingHours"] != System.DBNull.Value)
                           && (Convert.ToString(dtShiftData.Rows[0]["Shift_FirstHalfWorkingHours"]) != string.Empty))
                        {
                            strFirstHalfWorkingHours = Convert.ToString(dtShiftData.Rows[0]["Shift_FirstHalfWorkingHours"]);
                        }
                        if ((dtShiftData.Rows[0]["Shift_SecondHalfWorkingHours"] != System.DBNull.Value)
                           && (Convert.ToString(dtShiftData.Rows[0]["Shift_SecondHalfWorkingHours"]) != string.Empty))
                        {
                            strSecondHalfWorkingHours = Convert.ToString(dtShiftData.Rows[0]["Shift_SecondHalfWorkingHours"]);
                        }
                        if ((dtShiftData.Rows[0]["ShiftType"] != System.DBNull.Value)
                           && (Convert.ToString(dtShiftData.Rows[0]["ShiftType"]) != string.Empty))
                        {
                            // ShiftType is converted with Convert.ToBoolean, so the stored value
                            // must be a boolean or text such as "True" or "False"; anything else
                            // throws and ends the record in the outer catch.
                            blnNormalShift = Convert.ToBoolean(dtShiftData.Rows[0]["ShiftType"]);
                        }
                    }

                    // Despite their names, GraceTimeOut_Time_Span becomes the overtime minimum
                    // (Shift_MinTimeOT) and GraceTimeIn_Time_Span becomes the overtime maximum
                    // (Shift_MaxTimeOT). A value of "00:00" skips parsing and leaves a zero span,
                    // which the overtime test below treats as having no bound on that side.
                    TimeSpan GraceTimeIn_Time_Span = new TimeSpan();
                    TimeSpan GraceTimeOut_Time_Span = new TimeSpan();
                    if (strMinOTHrs != "00:00")
                    {
                        DateTime dtGraceTimeOut = DateTime.Parse(strMinOTHrs);
                        GraceTimeOut_Time_Span = dtGraceTimeOut.TimeOfDay;
                    }
                    if (strMinWorkingHours != "00:00")
                    {
                        DateTime dtGraceTimeIn = DateTime.Parse(strMinWorkingHours);
                        GraceTimeIn_Time_Span = dtGraceTimeIn.TimeOfDay;
                    }

                    // On a holiday, strPunchTypes is set to "Y" before either punch branch runs,
                    // so the late, early and extra-hour logic in both branches sees the date as a
                    // holiday.
                    if (intHolidayId != 0)
                    {
                        strPunchTypes = "Y";
                        strANAttendanceCode = "Holiday";
                        strFNAttendanceCode = "Holiday";
                    }

                    // These start and end date-times are shared by the night-shift test, the
                    // temporary-weekday query, the closing-time window and the permission-window
                    // checks below.
                    bool blnNightShift_Flag = false;
                    DateTime dtmShiftBeginDateTime = default(DateTime); DateTime dtmShiftEndDateTime = default(DateTime);
                    string getStartTime = string.Empty; string getEndTime = string.Empty;

                    // Both punches are present, so hours worked, deviations and overtime can be
                    // computed.
                    if ((strinTimeString != string.Empty) && (strOutTimeString != string.Empty))
                    {
                        string strHoursWorked = "00:00"; string strLessHrs = "00:00";
                        string strExtraHrs = "00:00"; string strHrsOT = "00:00";
                        string strNormOT = "00:00"; string strOffOT = "00:00"; string strHolOT = "00:00";
                        double dblWorkedMins = 0; double dblPhyHrsWork = 0; double _dblHolidayOT = 0;
                        double _dblOffOT = 0; double otHrs = 0;
                        // The shift times are joined to the processing date. For a 22:00 start and
                        // a 06:00 end, both are first placed on the same date and the end is
                        // corrected just below.
                        string strShiftStartDateTime = strHoliday + " " + strShift_BeginTime;
                        dtmShiftBeginDateTime = DateTime.Parse(strShiftStartDateTime);
                        string strShiftEndDateTime = strHoliday + " " + strEndTime;
                        dtmShiftEndDateTime = DateTime.Parse(strShiftEndDateTime);
                        // The "hh:mm:ss tt" format puts the AM/PM marker at index 9, so "10:00:00
                        // PM" gives "PM". A shift that starts PM and ends AM crosses midnight: it
                        // is flagged as a night shift and its end moves to the next day.
                        getStartTime = dtmShiftBeginDateTime.ToString("hh:mm:ss tt");
                        getEndTime = dtmShiftEndDateTime.ToString("hh:mm:ss tt");
                        if (getStartTime.Substring(9, 2) == "PM" && getEndTime.Substring(9, 2) == "AM")
                        {
                            blnNightShift_Flag = true;
                            dtmShiftEndDateTime = dtmShiftEndDateTime.AddDays(1);
                        }
                        // A 24-hour shift adds one more day to the end. This check is separate
                        // from the night-shift test, so a shift that matches both ends two days
                        // after its start date.
                        if (bln24Shift == true)
                        {
                            dtmShiftEndDateTime = dtmShiftEndDateTime.AddDays(1);
                        }

                        Double _dblWeekOffOTHoursWork = inShftWeekOffOverTime;
                        Double _dblHolidayOTHoursWork = inShftHolyOverTime;
                        // The physical working time is handled as minutes from here on. It is
                        // assigned to dblWorkedMins, formatted with ConvertMinutesToHoursMins and
                        // written as HoursWorkInMins. A negative result is clamped to 0 in each
                        // branch before use.
                        dblPhyHrsWork = CalculatePhysicalWorkHours(inEmployee_Code_Id, strHoliday);
                        double dblTotalBreakHours = 0;
                        dblTotalBreakHours = CalculateTotalBreakHours(strHoliday, blnNightShift_Flag, strBreakStart1, strBreakEnd1, strBreakStart2, strBreakEnd2, strBreakStart3, strBreakEnd3);
                        // The holiday branch takes precedence over weekly-off and shift logic. All
                        // physical time counts towards holiday overtime instead of ordinary hours.
                        if (intHolidayId != 0)
                        {
                            //Holiday
                            strANAttendanceCode = strFNAttendanceCode = strAttendance = "Holiday";
                            strPunchTypes = "Y";

                            if (dblPhyHrsWork < 0)
                            { dblPhyHrsWork = 0; }

                            // Overtime is computed when either OT or comp-off eligibility is
                            // "True"; otherwise holiday overtime is forced to zero.
                            if (inOT_Eligible == bool.TrueString.ToString() || InCompoffEligible == bool.TrueString.ToString())
                            {
                                // When the holiday falls on a weekly off (shift id -1 and
                                // inHolidayOnWeeklyOff equal to "WeeklyOff"), the week-off
                                // multiplier replaces the holiday multiplier. For example, with
                                // 240 physical minutes and a week-off rate of 2.0, the holiday
                                // overtime becomes 480 minutes.
                                if (intShiftId == -1)
                                {
                                    if (inHolidayOnWeeklyOff == "WeeklyOff")
                                    {
                                        _dblHolidayOTHoursWork = _dblWeekOffOTHoursWork;
                                    }
                                }

                                // A zero multiplier means no holiday overtime, whatever the time
                                // worked.
                                if (_dblHolidayOTHoursWork != 0)
                                { _dblHolidayOT = dblPhyHrsWork * _dblHolidayOTHoursWork; }
                                else
                                    _dblHolidayOT = 0;
                                // Rounding runs only when the round-off flag is the exact text
                                // "True", and it uses the shift settings id to find the rule.
                                if (inIsOTRoundOff == "True")
                                    _dblHolidayOT = OverTimeRoundOff(_dblHolidayOT, inShiftSettingsId, inIsOTRoundOff);
                                strHolOT = TimeFormat(_dblHolidayOT);
                            }
                            else
                            {
                                strHolOT = "00:00";
                                _dblHolidayOT = 0;
                            }
                            // For a holiday, the hours worked are the full physical time, since no
                            // shift length is applied.
                            dblWorkedMins = dblPhyHrsWork;

                        }
                        else
                        {

                            int intAdditinalWO = 0;

                            // The additional week off is checked again here with the same
                            // arguments. A value of 1 sends the date down the weekly-off branch
                            // even when a real shift id was found.
                            intAdditinalWO = CheckAdditionalWeekOff(dtmCurrentDate, inEmployee_Code_Id);

                            // This branch handles weekly offs. All physical time is multiplied by
                            // the week-off rate; for example, 300 minutes at 1.5 gives 450
                            // overtime minutes.
                            if (intShiftId == -1 || intAdditinalWO == 1)
                            {
                                dblTotalBreakHours = GetWeeklyOffBreakMins(inEmployee_Id, dtmCurrentDate.ToString("yyyy-MM-dd"), inEmployee_Code_Id);
                                if (dblPhyHrsWork < 0)
                                { dblPhyHrsWork = 0; }

                                if (inOT_Eligible == bool.TrueString.ToString() || InCompoffEligible == bool.TrueString.ToString())
                                {
                                    if (_dblWeekOffOTHoursWork != 0)
                                        _dblOffOT = dblPhyHrsWork * _dblWeekOffOTHoursWork;
                                    else
                                        _dblOffOT = 0;
                                    if (inIsOTRoundOff == "True")
                                        _dblOffOT = OverTimeRoundOff(_dblOffOT, inShiftSettingsId, inIsOTRoundOff);
                                    strOffOT = TimeFormat(_dblOffOT);
                                }
                                else
                                {
                                    strOffOT = "00:00"; _dblOffOT = 0;
                                }
                                // Forcing the shift id to -1 makes the UPDATE store Shift_Id -1
                                // and WorkHrs NULL, and makes the extra-hours step below treat all
                                // worked time as extra.
                                intShiftId = -1;
                                strFNAttendanceCode = strANAttendanceCode = strAttendance = "Weekly Off";
                                dblWorkedMins = dblPhyHrsWork;
                            }
                            else if (intShiftId > 0)
                            {
                                //Present or Absent
                                DataTable dtPermission = new DataTable();
                                TimeSpan tsPermission = new TimeSpan();
                                string strPermissionSpan = "00:00";
                                try
                                {
                                    // Only the first permission row is used. For a permission from
                                    // 10:00 to 11:30, the span is 01:30 and strPermissionSpan
                                    // becomes "01:30:00". A failed lookup is logged and processing
                                    // continues with no permission.
                                    dtPermission = CheckPermissionAppliedorNot(inEmployee_Code_Id, dtmCurrentDate);
                                    DateTime dtmshiftPerFromTime = default(DateTime);
                                    DateTime dtmshiftPerToTime = default(DateTime);
                                    if (dtPermission.Rows.Count > 0)
                                    {
                                        dtmshiftPerFromTime = DateTime.Parse(Convert.ToString(dtPermission.Rows[0]["Permission_FromTime"]));
                                        dtmshiftPerToTime = DateTime.Parse(Convert.ToString(dtPermission.Rows[0]["Permission_ToTime"]));
                                        tsPermission = dtmshiftPerToTime.Subtract(dtmshiftPerFromTime);
                                        strPermissionSpan = tsPermission.ToString();

                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(Permission); ProcessRecID : " + inProcess_Rec_ID
                                    + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                                }

                                string strComparingPerTime = string.Empty;
                                // After a first-session leave, the late-in reference moves to the
                                // second-half start. The day also counts as half.
                                if (dtLeaveAppliedDetails.Rows.Count > 0)
                                {
                                    if (strLeaveDay == "First Session")
                                    {
                                        dblDaysToWork = 0.5;
                                        strComparingPerTime = dtShiftData.Rows[0]["Shift_SecondHalf_StartTime"].ToString();
                                    }
                                }
                                if (strComparingPerTime == string.Empty)
                                {
                                    // Without a leave reference, a permission changes the late-in
                                    // reference in three cases. A permission ending at the
                                    // first-half end gives the second-half start; one ending at
                                    // the second break start gives the second break end;
                                    // otherwise, if the shift start lies inside the class-level
                                    // permission window, the permission end is used.
                                    if (dtPermission.Rows.Count > 0)
                                    {
                                        if ((DateTime.Parse(dtPermission.Rows[0]["Permission_ToTime"].ToString())).ToShortTimeString() == (DateTime.Parse(dtShiftData.Rows[0]["Shift_FirstHalf_EndTime"].ToString()).ToShortTimeString()))
                                            strComparingPerTime = dtShiftData.Rows[0]["Shift_SecondHalf_StartTime"].ToString();
                                        else if ((DateTime.Parse(dtPermission.Rows[0]["Permission_ToTime"].ToString())).ToShortTimeString()
                                            == (DateTime.Parse(strBreakStart2)).ToShortTimeString())
                                            strComparingPerTime = strBreakEnd2;
                                        else
                                        {
                                            if (dtmShiftBeginDateTime >= dtmPermissionFromDateTime && dtmShiftBeginDateTime <= dtmPermissionToDateTime)
                                                strComparingPerTime = dtPermission.Rows[0]["Permission_ToTime"].ToString();
                                        }
                                    }
                                }
                                if (strComparingPerTime == string.Empty)
                                {
                                    // With no leave or permission adjustment, lateness is measured
                                    // from the shift start.
                                    strComparingPerTime = strShift_BeginTime;
                                }
                                TimeSpan tsShiftBegin = default(TimeSpan);
                                TimeSpan tsShiftBeginWithGrace = default(TimeSpan);
                                DateTime dtmComparingPerTime = default(DateTime);
                                DateTime dtmGraceTimeIn = default(DateTime);
                                DateTime dteShiftBeginTime = default(DateTime);
                                DateTime dtPunchBeginTime = default(DateTime);
                                TimeSpan tsDifference = default(TimeSpan);

                                dtmComparingPerTime = DateTime.Parse(strComparingPerTime);
                                tsShiftBegin = dtmComparingPerTime.TimeOfDay;

                                dtmGraceTimeIn = DateTime.Parse(strGraceTimeIn);
                                // The grace period is added only to the threshold. A punch is late
                                // when it comes after reference plus grace, but the minutes are
                                // counted from the reference itself. For example, with a 09:00
                                // start and 00:15 grace, a 09:20 punch is late by 20 minutes, and
                                // a 09:10 punch is on time.
                                tsShiftBeginWithGrace = tsShiftBegin.Add(dtmGraceTimeIn.TimeOfDay);

                                // Both times are placed on the processing date so they can be
                                // compared with the full in-punch date-time.
                                dtPunchBeginTime = DateTime.Parse(strHoliday + " " + tsShiftBegin.ToString());
                                dteShiftBeginTime = DateTime.Parse(strHoliday + " " + tsShiftBeginWithGrace.ToString());

                                DateTime dtmInTime = DateTime.Parse(In_Time_Span.ToString().Substring(0, 5));
                                In_Time_Span = dtmInTime.TimeOfDay;
                                //Late-In Hours Logic
                                if ((strPunchTypes != "Y") && (strLeaveDay != "Full Day") && lateEntryCalc == 1)
                                {
                                    // Late-in is computed only when the day is not a holiday,
                                    // there is no full-day leave and late-entry calculation is
                                    // enabled (lateEntryCalc is 1). In every other case late-in is
                                    // stored as zero.
                                    if (dtInTimePunch > dteShiftBeginTime)
                                    {
                                        tsDifference = dtInTimePunch.Subtract(dtPunchBeginTime);
                                        // The minutes go through a string and back to a double, so
                                        // fractions of a minute are kept. The "HH:mm" form comes
                                        // from GetTotalHours.
                                        dblLateInMins = double.Parse(tsDifference.TotalMinutes.ToString());
                                        strLateIn = GetTotalHours(tsDifference);
                                    }
                                    else
                                    {
                                        strLateIn = "00:00"; dblLateInMins = 0;
                                    }
                                }
                                else
                                {
                                    strLateIn = "00:00"; dblLateInMins = 0;
                                }

                                // After a second-session leave, the early-out reference becomes
                                // the first-half end. This takes priority over closing time and
                                // permission, because the branches below run only while
                                // strHoursToCompare is still empty.
                                string strHoursToCompare = string.Empty;
                                if (dtLeaveAppliedDetails.Rows.Count > 0)
                                {
                                    if (strLeaveDay == "Second Session")
                                    {
                                        dblDaysToWork = 0.5;
                                        strHoursToCompare = dtShiftData.Rows[0]["Shift_FirstHalf_EndTime"].ToString();
                                    }
                                }


                                // A temporary weekday can set a ClosingTime that cuts the shift
                                // short for the employee's level. The query's date filter depends
                                // on the shift: a night shift uses rows starting between the
                                // shift's start and end dates that also cover the start date, a
                                // 24-hour shift uses rows starting on the start date, and any
                                // other shift uses rows whose range covers the date.
                                DataTable dtTemporaryWeekDay = new DataTable();
                                string strClosingTime = string.Empty;
                                string closingTimeInShort = string.Empty;
                                try
                                {
                                    // A levelId that is not numeric makes long.Parse throw. The
                                    // catch logs the error, and the day continues with no closing
                                    // time.
                                    long lngLevelId = long.Parse(levelId);
                                    string strTemporaryWeekDay = string.Empty;
                                    if (blnNightShift_Flag)
                                    {
                                        strTemporaryWeekDay = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                        strTemporaryWeekDay = strTemporaryWeekDay + " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate between '" + dtmShiftBeginDateTime.ToString("yyyy-MM-dd") + "' and '" + dtmShiftEndDateTime.ToString("yyyy-MM-dd") + "')";
                                        strTemporaryWeekDay = strTemporaryWeekDay + " AND T.IsDeleted = 0 AND TL.LevelId=" + lngLevelId + " AND '" + dtmShiftBeginDateTime.ToString("yyyy-MM-dd") + "' Between  T.TempWeekday_FromDate And T.TempWeekday_ToDate ";
                                    }
                                    else if (bln24Shift)
                                    {
                                        strTemporaryWeekDay = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                        strTemporaryWeekDay = strTemporaryWeekDay + " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate = '" + dtmShiftBeginDateTime.ToString("yyyy-MM-dd") + "')";
                                        strTemporaryWeekDay = strTemporaryWeekDay + " AND T.IsDeleted = 0 AND TL.LevelId=" + lngLevelId;
                                    }
                                    else
                                    {
                                        strTemporaryWeekDay = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate <= '" + dtmShiftBeginDateTime.ToString("yyyy-MM-dd") + "'";
                                        strTemporaryWeekDay = strTemporaryWeekDay + " and T.TempWeekday_ToDate >= '" + dtmShiftBeginDateTime.ToString("yyyy-MM-dd") + "') AND T.IsDeleted = 0 AND TL.LevelId=" + lngLevelId + " ";
                                    }
                                    dtTemporaryWeekDay = objDatafunction.ExeQuery(strTemporaryWeekDay, "TA_Tbl_TemWeekday");
                                    if (dtTemporaryWeekDay.Rows.Count > 0)
                                    {
                                        for (int ctr = 0; ctr < dtTemporaryWeekDay.Rows.Count; ctr++)
                                        {
                                            // ShiftId is a comma-separated list. A row applies
                                            // only when it has a ClosingTime and the list contains
                                            // the current shift id; for example, "3,7,12" matches
                                            // shift 7. Every matching row is processed, so the
                                            // last one decides the closing time.
                                            string strShiftId = Convert.ToString(dtTemporaryWeekDay.Rows[ctr]["ShiftId"]);
                                            string[] strShiftIds = strShiftId.Split(',');
                                            bool shiftId = false;
                                            DateTime dtmCheckBreakDate = default(DateTime);
                                            for (int intIndex = 0; intIndex < strShiftIds.Length; ++intIndex)
                                            {
                                                dtmCheckBreakDate = DateTime.Parse(strHoliday + " " + strFirstHalfEndTime);

                                                if (dtTemporaryWeekDay.Rows[ctr]["ClosingTime"] != DBNull.Value && dtTemporaryWeekDay.Rows[ctr]["ClosingTime"].ToString() != string.Empty)
                                                {
                                                    if (Convert.ToString(strShiftIds[intIndex]) == Convert.ToString(intShiftId))
                                                    {
                                                        shiftId = true;
                                                        break;
                                                    }
                                                }
                                            }
                                            if (shiftId)
                                            {
                                                dtmCheckBreakDate = DateTime.Parse(strHoliday + " " + strFirstHalfEndTime);
                                                if (dtTemporaryWeekDay.Rows[ctr]["ClosingTime"] != DBNull.Value && dtTemporaryWeekDay.Rows[ctr]["ClosingTime"].ToString() != string.Empty)
                                                {
                                                    strClosingTime = DateTime.Parse(dtTemporaryWeekDay.Rows[ctr]["ClosingTime"].ToString()).ToShortTimeString();
                                                    // An AM closing time on a night shift falls after
                                                    // midnight, so it moves to the next day.
                                                    if (blnNightShift_Flag && strClosingTime.Contains("AM"))
                                                    {
                                                        closingTimeInShort = strHoliday + " " + strClosingTime;
                                                        closingTimeInShort = DateTime.Parse(closingTimeInShort).AddDays(1).ToString();
                                                    }
                                                    else
                                                    {
                                                        closingTimeInShort = strHoliday + " " + strClosingTime;
                                                    }
                                                    // A closing time outside the shift's start-to-end
                                                    // window is cleared, so it is not used as the
                                                    // early-out reference below.
                                                    if (!(dtmShiftBeginDateTime <= DateTime.Parse(closingTimeInShort) && dtmShiftEndDateTime >= DateTime.Parse(closingTimeInShort)))
                                                    {
                                                        strClosingTime = string.Empty;
                                                    }
                                                    // A first-half end in the AM belongs to the next
                                                    // calendar day for such shifts, so the date used for
                                                    // the break comparison moves forward.
                                                    if (strFirstHalfEndTime.Contains("AM"))
                                                    {
                                                        dtmCheckBreakDate = dtmCheckBreakDate.AddDays(1);
                                                    }
                                                }
                                                // When the closing time falls at or before the
                                                // first-half end, the second half is marked
                                                // "Present" because work stopped before it began.
                                                // This test uses closingTimeInShort, which is still
                                                // set even when strClosingTime was cleared above.
                                                if (DateTime.Parse(dtTemporaryWeekDay.Rows[ctr]["ClosingTime"].ToString()) <= DateTime.Parse(strFirstHalfEndTime) ||
                                                     DateTime.Parse(closingTimeInShort) <= dtmCheckBreakDate)
                                                {
                                                    strANAttendanceCode = "Present";
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteErrorToEventLog("DataProcess",
                                           "function : NonFlexibleHoursCalculation(TemporaryWeekDay); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " +
                                           inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.Message);
                                }

                                TimeSpan diffOfClosingTime = default(TimeSpan);
                                DateTime calcualtedOffHours = default(DateTime);
                                TimeSpan calculateDiff = default(TimeSpan);
                                // This block runs only when no second-session leave has already
                                // fixed the early-out reference. A valid closing time both becomes
                                // the reference and shrinks the expected working hours; otherwise
                                // the reference is the permission start or the shift end.
                                if (strHoursToCompare == string.Empty)
                                {
                                    if (strClosingTime != string.Empty)
                                    {
                                        strHoursToCompare = strClosingTime;
                                        // A closing time within the first half leaves only part of
                                        // the first half to be worked. For example, with a 13:00
                                        // first-half end, 04:00 first-half hours and a 12:00
                                        // closing time, the shortfall is 01:00 and the expected
                                        // hours become 03:00. The DateTime and TimeSpan
                                        // conversions turn each span into a time of day so the two
                                        // can be subtracted.
                                        if (DateTime.Parse(closingTimeInShort) <= DateTime.Parse(strHoliday + " " + strFirstHalfEndTime))
                                        {
                                            DateTime weeklyOffHours = Convert.ToDateTime(dtShiftData.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                            DateTime diffOfBreakHours = Convert.ToDateTime(strFirstHalfEndTime);
                                            DateTime closingTimeChanged = Convert.ToDateTime(strHoursToCompare);
                                            diffOfClosingTime = diffOfBreakHours.Subtract(closingTimeChanged);
                                            calcualtedOffHours = Convert.ToDateTime(diffOfClosingTime.ToString());
                                            calculateDiff = weeklyOffHours.Subtract(calcualtedOffHours);
                                            dtShiftWorkingHours = Convert.ToDateTime(calculateDiff.ToString());
                                            strShiftEffectiveHours = GetTotalHours(calculateDiff);
                                            isWeeklyOffHoursCalculated = true;
                                        }
                                        else
                                        {
                                            // A closing time later in the day shortens the whole
                                            // shift by the gap between the shift end and the
                                            // closing time. For example, with 08:00 total hours,
                                            // an 18:00 end and a 16:00 closing time, the expected
                                            // hours become 06:00. isWeeklyOffHoursCalculated tells
                                            // the UPDATE to write this effective value as WorkHrs.
                                            DateTime actualOut = Convert.ToDateTime(getEndTime);
                                            DateTime diffOfOutWorkingHours = Convert.ToDateTime(strHoursToCompare);
                                            diffOfClosingTime = actualOut.Subtract(diffOfOutWorkingHours);
                                            calcualtedOffHours = Convert.ToDateTime(diffOfClosingTime.ToString());
                                            calculateDiff = dtShiftWorkingHours.Subtract(calcualtedOffHours);
                                            strShiftEffectiveHours = GetTotalHours(calculateDiff);
                                            isWeeklyOffHoursCalculated = true;
                                            // Subtracting a TimeSpan from a DateTime keeps
                                            // dtShiftWorkingHours a DateTime, now holding the
                                            // reduced duration as its time of day.
                                            dtShiftWorkingHours = dtShiftWorkingHours - Convert.ToDateTime(getEndTime).Subtract(Convert.ToDateTime(strHoursToCompare));
                                        }
                                    }
                                    else
                                    {
                                        if (dtPermission.Rows.Count > 0)
                                        {
                                            // If the shift end falls inside the class-level
                                            // permission window, the employee is expected to leave
                                            // at the permission start, so early-out is measured
                                            // against it; otherwise the shift end is used.
                                            if (dtmShiftEndDateTime >= dtmPermissionFromDateTime && dtmShiftEndDateTime <= dtmPermissionToDateTime)
                                            {
                                                strHoursToCompare = dtPermission.Rows[0]["Permission_FromTime"].ToString();
                                            }
                                            else
                                            {
                                                strHoursToCompare = strEndTime;
                                            }
                                        }
                                        else
                                        {
                                            strHoursToCompare = strEndTime;
                                        }
                                    }
                                }
                                DateTime dtm_out = DateTime.Parse(strHoursToCompare);

                                DateTime dteShiftBeginTimeout = default(DateTime);
                                DateTime dtPunchBeginTimeout = default(DateTime);
                                // The reference out time is placed on the processing date; night
                                // shifts move it to the next day just below.
                                dtPunchBeginTimeout = DateTime.Parse(strHoliday + " " + dtm_out.TimeOfDay.ToString());

                                if (dtShiftData.Rows[0]["Shift_GraceOutTime"] != DBNull.Value && dtShiftData.Rows[0]["Shift_GraceOutTime"].ToString() != string.Empty)
                                {
                                    strGraceTimeOut = dtShiftData.Rows[0]["Shift_GraceOutTime"].ToString();
                                }
                                DateTime dtEndOut = DateTime.Parse(dtShiftData.Rows[0]["Shift_EndTime"].ToString());
                                DateTime dtmGraceTimeOut = DateTime.Parse(strHoliday + " " + strGraceTimeOut);
                                // The early-out threshold is the reference minus the grace-out
                                // period, but the minutes are counted from the reference. For
                                // example, with an 18:00 end and 00:10 grace, an out punch at
                                // 17:45 is early by 15 minutes, and one at 17:55 is not early.
                                dteShiftBeginTimeout = dtPunchBeginTimeout.Subtract(dtmGraceTimeOut.TimeOfDay);
                                // On a night shift the out reference and its threshold lie after
                                // midnight, so both move to the next day to line up with the out
                                // punch.
                                if (blnNightShift_Flag)
                                {
                                    dteShiftBeginTimeout = dteShiftBeginTimeout.AddDays(1);
                                    dtPunchBeginTimeout = dtPunchBeginTimeout.AddDays(1);
                                }

                                //Early-Out Hours Logic
                                TimeSpan timeDiff = default(TimeSpan);
                                if ((strPunchTypes != "Y") && (strLeaveDay != "Full Day") && earlyOutCalc == 1)
                                {
                                    // Early-out is computed only when the day is not a holiday,
                                    // there is no full-day leave and earlyOutCalc is 1; otherwise
                                    // it is stored as zero.
                                    if (dtOutTimePunch < dteShiftBeginTimeout)
                                    {
                                        timeDiff = dtPunchBeginTimeout.Subtract(dtOutTimePunch);
                                        dblEarlyOutMins = double.Parse(timeDiff.TotalMinutes.ToString());
                                        strEarlyOut = GetTotalHours(timeDiff);
                                    }
                                    else
                                    {
                                        strEarlyOut = "00:00"; dblEarlyOutMins = 0;
                                    }
                                }
                                else
                                {
                                    strEarlyOut = "00:00"; dblEarlyOutMins = 0;
                                }

                                if (dtLeaveAppliedDetails.Rows.Count > 0)
                                {
                                    // For a half-session leave, the expected hours become the half
                                    // that is still worked: a second-session leave keeps the
                                    // first-half hours and a first-session leave keeps the
                                    // second-half hours. Both the DateTime and the string forms
                                    // are replaced so WorkHrs stays consistent whichever one the
                                    // UPDATE uses.
                                    switch (strLeaveDay)
                                    {
                                        case "Second Session":
                                            dtShiftWorkingHours = Convert.ToDateTime(dtShiftData.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                            strShiftEffectiveHours = Convert.ToString(dtShiftData.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                            break;
                                        case "First Session":
                                            dtShiftWorkingHours = Convert.ToDateTime(dtShiftData.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                            strShiftEffectiveHours = Convert.ToString(dtShiftData.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                else if (dtPermission.Rows.Count > 0)
                                {
                                    // A permission (checked only when there is no leave row)
                                    // reduces the expected hours by No_Of_Hours when that is
                                    // filled, or otherwise by its from-to span. For example, 08:00
                                    // minus a 01:30 permission leaves 06:30.
                                    if (dtPermission.Rows[0]["No_Of_Hours"] != DBNull.Value)
                                    {
                                        if (dtPermission.Rows[0]["No_Of_Hours"].ToString() != string.Empty)
                                        {
                                            DateTime dtmshiftavlHours = DateTime.Parse(dtPermission.Rows[0]["No_Of_Hours"].ToString());
                                            calculateDiff = dtShiftWorkingHours.Subtract(dtmshiftavlHours);
                                            dtShiftWorkingHours = DateTime.Parse(calculateDiff.ToString());
                                            strShiftEffectiveHours = GetTotalHours(calculateDiff);
                                        }
                                        else
                                        {
                                            DateTime dtmshiftPerToTime = DateTime.Parse(dtPermission.Rows[0]["Permission_ToTime"].ToString());
                                            DateTime dtmshiftPerFromTime = DateTime.Parse(dtPermission.Rows[0]["Permission_FromTime"].ToString());
                                            timeDiff = dtmshiftPerToTime.Subtract(dtmshiftPerFromTime);
                                            calculateDiff = dtShiftWorkingHours.Subtract(DateTime.Parse(timeDiff.ToString()));
                                            dtShiftWorkingHours = DateTime.Parse(calculateDiff.ToString());
                                            strShiftEffectiveHours = GetTotalHours(calculateDiff);
                                        }
                                    }
                                    else
                                    {
                                        DateTime dtmshiftPerToTime = DateTime.Parse(dtPermission.Rows[0]["Permission_ToTime"].ToString());
                                        DateTime dtmshiftPerFromTime = DateTime.Parse(dtPermission.Rows[0]["Permission_FromTime"].ToString());
                                        timeDiff = dtmshiftPerToTime.Subtract(dtmshiftPerFromTime);
                                        calculateDiff = dtShiftWorkingHours.Subtract(DateTime.Parse(timeDiff.ToString()));
                                        dtShiftWorkingHours = DateTime.Parse(calculateDiff.ToString());
                                        strShiftEffectiveHours = GetTotalHours(calculateDiff);
                                    }

                                }

                                //To find the Extra hrs to be displayed
                                if (dtOutTimePunch > dtPunchBeginTimeout)
                                {
                                    // Late exit is the time after the out reference, counted from
                                    // the reference itself and not from the grace threshold; for
                                    // example, leaving at 18:40 after an 18:00 reference gives 40
                                    // minutes. It is computed whether or not lateExitCalc is set,
                                    // because that switch only sets the LateExit flag column.
                                    TimeSpan tsLateExit = default(TimeSpan);
                                    if (strPunchTypes != "Y")
                                    {
                                        tsLateExit = dtOutTimePunch.Subtract(dtPunchBeginTimeout);
                                        dblLateExitMins = double.Parse(tsLateExit.TotalMinutes.ToString());
                                        strLateExitHours = GetTotalHours(tsLateExit);
                                    }
                                }

                                // Expected ("supposed") minutes come from the reduced shift hours,
                                // the two half-day lengths, the leave session and any permission
                                // minutes. The result is what physical time is measured against.
                                double shiftSupposedTime = 0;
                                double firstHalfMinutes = 0;
                                double secondHalfMinutes = 0;

                                if (strFirstHalfWorkingHours != string.Empty)
                                {
                                    // The half lengths are parsed as TimeSpans, so "04:00" gives
                                    // 240 minutes. The defaults are "00:00", so these branches run
                                    // unless the shift column held an empty string.
                                    firstHalfMinutes = System.TimeSpan.Parse(strFirstHalfWorkingHours).TotalMinutes;
                                }
                                if (strSecondHalfWorkingHours != string.Empty)
                                {
                                    secondHalfMinutes = System.TimeSpan.Parse(strSecondHalfWorkingHours).TotalMinutes;
                                }
                                int intNoOfHours = 0;
                                if (dtPermission.Rows.Count > 0)
                                {
                                    intNoOfHours = ConvertHoursMinsToMinutes(Convert.ToString(dtPermission.Rows[0]["No_Of_Hours"]));
                                }
                                shiftSupposedTime = CalculateSupposedToWorkHours(dtShiftWorkingHours.TimeOfDay, firstHalfMinutes, secondHalfMinutes, strLeaveDay, intNoOfHours);
                                if (strPermissionSpan != string.Empty && strPermissionSpan != "00:00")
                                {
                                    DateTime dtmpermissionTime = DateTime.Parse(strPermissionSpan);
                                    dblPermissionMins = dtmpermissionTime.TimeOfDay.TotalMinutes;
                                }
                                if (dblPhyHrsWork < 0)
                                { dblPhyHrsWork = 0; }

                                // A 10-minute tolerance: anyone within 10 minutes of the expected
                                // time still counts as present. For example, with 480 expected
                                // minutes the floor is 470, so 475 physical minutes passes.
                                // Because the floor is never above the expected time, the test
                                // below passes whenever physical time reaches the floor, and an
                                // expected time of 0 or less makes any pair of punches count as
                                // present.
                                int _mintWorkingHours_Global = 10;
                                double minWorkingHours = 0;
                                if (shiftSupposedTime > 0)
                                {
                                    minWorkingHours = ((shiftSupposedTime - _mintWorkingHours_Global) > 0) ? (shiftSupposedTime - _mintWorkingHours_Global) : 0;
                                }
                                if (dblPhyHrsWork >= shiftSupposedTime || dblPhyHrsWork >= minWorkingHours)
                                {
                                    dblWorkedMins = shiftSupposedTime;
                                    // Overtime starts as the surplus over the expected time. It
                                    // can be negative inside the 10-minute tolerance, for example
                                    // 475 − 480 = −5.
                                    otHrs = dblPhyHrsWork - shiftSupposedTime; // To calculate the OT Hours
                                    //To consider the total OT Hrs after Or Before OT calculation
                                    int intOTCompanyId = GetCompanyId(inEmployee_Code_Id, dtmCurrentDate.ToString("yyyy-MM-dd"));
                                    DataTable dtOTTime = new DataTable();

                                    try
                                    {
                                        // Company settings can exclude overtime worked outside
                                        // shift hours. AfterShiftTime "False" removes the minutes
                                        // after the out reference, and BeforeShiftTime "False"
                                        // removes the minutes before the in reference. For
                                        // example, 60 overtime minutes with an out punch 30
                                        // minutes past the reference leaves 30. A failed lookup is
                                        // logged, and the overtime is kept as computed.
                                        dtOTTime = OverTimeStatus(intOTCompanyId);
                                        if (dtOTTime != null)
                                        {
                                            if (dtOTTime.Rows.Count > 0)
                                            {
                                                if (Convert.ToString(dtOTTime.Rows[0]["AfterShiftTime"]) == "False")
                                                {
                                                    if (strPunchTypes != "Y")
                                                    {
                                                        if (dtOutTimePunch > dtPunchBeginTimeout)
                                                        {
                                                            TimeSpan tsLateExit = dtOutTimePunch.Subtract(dtPunchBeginTimeout);
                                                            double _dblAfterShiftExitMins = double.Parse(tsLateExit.TotalMinutes.ToString());
                                                            otHrs = otHrs - _dblAfterShiftExitMins;
                                                        }
                                                    }
                                                }
                                                if (Convert.ToString(dtOTTime.Rows[0]["BeforeShiftTime"]) == "False")
                                                {
                                                    if (strPunchTypes != "Y")
                                                    {
                                                        if (dtInTimePunch < dtPunchBeginTime)
                                                        {
                                                            TimeSpan tsSpansBeforeShiftTime = dtPunchBeginTime.Subtract(dtInTimePunch);
                                                            double _dblBeforeShiftEntryMins = double.Parse(tsSpansBeforeShiftTime.TotalMinutes.ToString());
                                                            otHrs = otHrs - _dblBeforeShiftEntryMins;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(ShiftSettings); ProcessRecID : " + inProcess_Rec_ID
                                   + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                                    }

                                    // Reaching the expected time, or the 10-minute floor, marks
                                    // both halves present. Leave labels applied after this can
                                    // still overwrite one or both.
                                    strFNAttendanceCode = "Present";
                                    strANAttendanceCode = "Present";


                                }
                                else
                                {
                                    string strContinueToProcess = "False";
                                    // The shortfall is kept as minutes for LessHoursInMins and as
                                    // "HH:mm" for HrsLess. For example, 480 expected and 300
                                    // physical minutes give 180, that is "03:00".
                                    _dblHoursDiff = shiftSupposedTime - dblPhyHrsWork;
                                    strLessHrs = TimeFormat(_dblHoursDiff);
                                    otHrs = 0;
                                    // With half-day attendance enabled, working at least the
                                    // first-half length earns a present first half and an absent
                                    // second half. For example, 300 minutes against a 240-minute
                                    // first half qualifies, and anything short marks both halves
                                    // absent.
                                    if (inIsHalfDayAttendance == bool.TrueString)
                                    {
                                        if (dblPhyHrsWork >= firstHalfMinutes)
                                        {
                                            strFNAttendanceCode = "Present";
                                            strANAttendanceCode = "Absent";
                                        }
                                        else
                                        {
                                            strContinueToProcess = bool.TrueString;
                                        }
                                    }
                                    else
                                    {
                                        strContinueToProcess = bool.TrueString;
                                    }
                                    if (strContinueToProcess == bool.TrueString)
                                    {
                                        strFNAttendanceCode = "Absent";
                                        strANAttendanceCode = "Absent";
                                    }

                                }

                                // Leave labels are applied after the present/absent decision so
                                // that a half on leave shows the leave code instead of "Present"
                                // or "Absent". A full-day leave keeps TotalDays at 1.0 and does
                                // not change either half's code here.
                                if (dtLeaveAppliedDetails.Rows.Count > 0)
                                {
                                    if (strLeaveType != string.Empty)
                                    {
                                        if (strLeaveType == "Leave")
                                        {
                                            if (strShortLeaveType != string.Empty)
                                            {
                                                if (strLeaveDay == "Full Day")
                                                {
                                                    dblDaysToWork = 1.0;
                                                }
                                                else if (strLeaveDay == "First Session")
                                                {
                                                    strFNAttendanceCode = strShortLeaveType;
                                                    dblDaysToWork = 0.5;
                                                }
                                                else if (strLeaveDay == "Second Session")
                                                {
                                                    strANAttendanceCode = strShortLeaveType;
                                                    dblDaysToWork = 0.5;
                                                }
                                                strAttendance = strShortLeaveType;
                                            }
                                        }
                                        else
                                        {
                                            strAttendance = strLeaveType;
                                            if (strLeaveDay == "Full Day")
                                            {
                                                dblDaysToWork = 1.0;
                                            }
                                            else if (strLeaveDay == "First Session")
                                            {
                                                strFNAttendanceCode = strLeaveType;
                                                dblDaysToWork = 0.5;
                                            }
                                            else if (strLeaveDay == "Second Session")
                                            {
                                                strANAttendanceCode = strLeaveType;
                                                dblDaysToWork = 0.5;
                                            }
                                        }
                                    }
                                }
                                // The stored hours worked are the physical time, not the capped
                                // expected time.
                                dblWorkedMins = dblPhyHrsWork;
                                // Working-day overtime needs OT or comp-off eligibility and a
                                // non-zero working-day rate (Shift_WorkingDay_OverTime); otherwise
                                // it is set to zero.
                                if ((inOT_Eligible == bool.TrueString || InCompoffEligible == bool.TrueString) && dblMorningOTHrs != 0.00)
                                {
                                    double _dblMinTrackOTWrkTime = 0.0;
                                    double _dblOTMinHrs = 0.0;
                                    string strOTMin = "N";

                                    _dblMinTrackOTWrkTime = GraceTimeOut_Time_Span.TotalMinutes;
                                    _dblOTMinHrs = GraceTimeIn_Time_Span.TotalMinutes;
                                    // Overtime is kept only between the shift's minimum
                                    // (Shift_MinTimeOT) and maximum (Shift_MaxTimeOT) and is
                                    // capped at a set maximum. The kept minutes are then multiplied
                                    // by the working-day OT rate. For example, with a minimum of
                                    // 30, a maximum of 120, 150 OT minutes and a rate of 1.5, the
                                    // cap gives 120 and 120 × 1.5 = 180 minutes. With 20 OT
                                    // minutes, which is under the minimum, OT becomes 0.
                                    if ((_dblMinTrackOTWrkTime <= otHrs) && (otHrs <= _dblOTMinHrs || _dblOTMinHrs == 0))
                                    {
                                        // A zero maximum, which comes from an empty or "00:00"
                                        // Shift_MaxTimeOT, removes the upper bound, so any
                                        // overtime at or above the minimum is kept as it is.
                                        strOTMin = "Y";
                                    }
                                    else if (otHrs >= _dblOTMinHrs)
                                    {
                                        otHrs = _dblOTMinHrs;
                                        strOTMin = "Y";
                                    }

                                    if (strOTMin == "Y")
                                    {
                                        if (dblMorningOTHrs != 0)
                                            otHrs = otHrs * dblMorningOTHrs;
                                        else
                                            otHrs = 0;
                                        if (inIsOTRoundOff == "True")
                                            otHrs = OverTimeRoundOff(otHrs, inShiftSettingsId, inIsOTRoundOff);
                                        // The rated overtime minutes are stored as "HH:mm" in
                                        // NormOT; for example, 180 becomes "03:00".
                                        strNormOT = ConvertMinutesToHoursMins(otHrs);
                                    }
                                    else
                                    {
                                        otHrs = 0;
                                    }


                                }
                                else
                                {
                                    otHrs = 0;
                                }
                            }
                        }

                        // Minutes are converted to "HH:mm", and read back below as minutes, so
                        // 24 hours or more are kept.
                        strHoursWorked = ConvertMinutesToHoursMins(dblWorkedMins);

                        // On a weekly off, the hours worked are taken straight from physical time.
                        if (intShiftId == -1)
                        {
                            strHoursWorked = ConvertMinutesToHoursMins(dblPhyHrsWork);
                        }
                        TimeSpan tsHoursWorked = default(TimeSpan);
                        TimeSpan tsShiftWorkingHours = default(TimeSpan);
                        TimeSpan tsExtraHours = default(TimeSpan);
                        double extraworkHours = 0;
                        // Hours worked go from minutes to "HH:mm" and back to minutes, so a value
                        // such as 1500 minutes stays 25 hours and is not wrapped at 24.
                        tsHoursWorked = TimeSpan.FromMinutes(ConvertHoursMinsToMinutes(strHoursWorked));
                        // On a normal working day, extra hours are the part of worked time above
                        // the expected shift hours; for example, 09:10 worked against 08:00 gives
                        // 01:10, that is 70 minutes. On a weekly off or holiday, all worked time
                        // counts as extra.
                        if (intShiftId != -1 && strPunchTypes != "Y")
                        {
                            tsShiftWorkingHours = dtShiftWorkingHours.TimeOfDay;
                            if (tsHoursWorked > tsShiftWorkingHours)
                            {
                                tsExtraHours = tsHoursWorked - tsShiftWorkingHours;
                                strExtraHrs = GetTotalHours(tsExtraHours);
                                extraworkHours = ConvertHoursMinsToMinutes(strExtraHrs);
                            }
                        }
                        else
                        {
                            tsExtraHours = tsHoursWorked;
                            strExtraHrs = GetTotalHours(tsExtraHours);
                            extraworkHours = ConvertHoursMinsToMinutes(strExtraHrs);
                        }

                        double otMinsAfterLogic = 0;
                        // Only one of the three overtime sources can be non-zero, since each is
                        // set in a separate branch above. The sum is rounded to whole minutes for
                        // OtMins.
                        otMinsAfterLogic = Math.Round((_dblHolidayOT + _dblOffOT + otHrs), 0);
                        // A record whose incoming status is "BL" has its bonus leave reset,
                        // because attendance now exists for the date; the UPDATE also sets Status
                        // to NULL.
                        if (inStatus == "BL")
                        {
                            ResetBonusLeave(inEmployee_Code_Id, dtmCurrentDate);
                        }
                        string strQuery = string.Empty; string strOverTimeQuery = string.Empty;
                        try
                        {
                            // Negative late-in, early-out, extra, overtime and shortfall minutes
                            // are written as 0. Attendance is written as "Present" for every day
                            // with both punches, while the FN and AN codes carry the holiday,
                            // weekly-off, leave or absent labels.
                            strQuery = "UPDATE TA_Tbl_ProcessedData SET InTime = '" + strinTimeString + "',OutTime = '" + strOutTimeString + "',Shift_Id = " + intShiftId + ",";
                            strQuery = strQuery + "LateIn = '" + strLateIn + "',LateInMins = " + ((dblLateInMins > 0) ? dblLateInMins : 0) + ",";
                            strQuery = strQuery + "EarlyOut = '" + strEarlyOut + "',EarlyOutMins = " + ((dblEarlyOutMins > 0) ? dblEarlyOutMins : 0) + ",HrsOT = '" + strHrsOT + "', NormOT = '" + strNormOT + "',Status = NULL,";
                            if (dblPhyHrsWork > 0)
                            {

                                strQuery = strQuery + "HrsWork =N'" + strHoursWorked + "'" + ",";
                            }
                            else
                            {
                                strQuery = strQuery + "HrsWork =N'00:00'" + ",";
                            }
                            strQuery = strQuery + "OffOT = '" + strOffOT + "', HolOT = '" + strHolOT + "', Attendance =N'Present',";
                            // Single quotes in the codes are doubled so that a leave name
                            // containing an apostrophe does not break the SQL string literal.
                            strQuery = strQuery + " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + strANAttendanceCode.Replace("'", "''") + "',";
                            strQuery = strQuery + "BreakHrs = '00:00',";
                            strQuery = strQuery + "LunchHrs = '00:00',";
                            strQuery = strQuery + "HoursWorkInMins = '" + ((dblPhyHrsWork > 0) ? dblPhyHrsWork : 0) + "'," + "BreakHrsInMins = '0'," + "LunchHrsInMins = '0'," + "YearSettingId = '" + intYearSettingId + "'," +
                               " Indate='" + strInDate + "' , Outdate='" + strOutDate + "'," + " Inpunch='" + strAttpunch + "' , Outpunch='" + strOutpunch + "',";
                            // For a real shift the stored shift start and end are reformatted as
                            // "hh:mm tt". WorkHrs is "00:00" on a full-day leave, the effective
                            // closing-time value when one was calculated, and otherwise the
                            // reduced shift hours with zero padding, for example 8 hours 5 minutes
                            // as "08:05".
                            if (intShiftId > 0)
                            {
                                if (getStartTime != "")
                                    strQuery += "Shift_StartTime = '" + DateTime.Parse(getStartTime).ToString("hh:mm tt") + "',";
                                if (getEndTime != "")
                                    strQuery += "Shift_EndTime = '" + DateTime.Parse(getEndTime).ToString("hh:mm tt") + "',";
                                string _strWorkHrs = string.Empty;
                                string strWorkHrsMin = string.Empty;

                                if (strLeaveDay == "Full Day")
                                    strQuery = strQuery + "WorkHrs = '00:00'";
                                else
                                {
                                    if (isWeeklyOffHoursCalculated)
                                    {
                                        strQuery = strQuery + "WorkHrs = '" + strShiftEffectiveHours + "'";
                                    }
                                    else
                                    {
                                        _strWorkHrs = dtShiftWorkingHours.Hour.ToString().Length > 1 ? dtShiftWorkingHours.Hour.ToString() : "0" + dtShiftWorkingHours.Hour.ToString();
                                        strWorkHrsMin = dtShiftWorkingHours.Minute.ToString().Length > 1 ? dtShiftWorkingHours.Minute.ToString() : "0" + dtShiftWorkingHours.Minute.ToString();
                                        strQuery = strQuery + "WorkHrs = '" + _strWorkHrs + ":" + strWorkHrsMin + "'";
                                    }
                                }
                            }
                            else
                            {
                                if (getStartTime != "")
                                    strQuery += "Shift_StartTime = '" + DateTime.Parse(getStartTime).ToString("hh:mm tt") + "',";
                                if (getEndTime != "")
                                    strQuery += "Shift_EndTime = '" + DateTime.Parse(getEndTime).ToString("hh:mm tt") + "',";
                                strQuery = strQuery + "WorkHrs = NULL";
                            }

                            DataTable dtOverTimeStatus = new DataTable();
                            // OvertimeStatus depends on eligibility. With both OT and comp-off
                            // eligibility, an existing TA_Tbl_OverTimeStatus row's status is kept,
                            // and 'Pending' is used otherwise. With exactly one, the class-level
                            // gStrOverTimeStatus is stored when there is overtime and
                            // gStrOverTimeStatus is not empty, or NULL otherwise. With neither,
                            // the column is left unchanged.
                            if (otMinsAfterLogic > 0 && gStrOverTimeStatus != string.Empty)
                            {
                                if (inOT_Eligible == bool.TrueString && InCompoffEligible == bool.TrueString)
                                {
                                    strOverTimeQuery = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + "";
                                    dtOverTimeStatus = objDatafunction.ExeQuery(strOverTimeQuery, "TA_Tbl_OverTimeStatus");
                                    if (dtOverTimeStatus.Rows.Count > 0)
                                    {
                                        strQuery = strQuery + ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                    }
                                    else
                                    {
                                        strQuery = strQuery + ",OvertimeStatus = 'Pending'";
                                    }
                                }
                                else if (inOT_Eligible == bool.TrueString || InCompoffEligible == bool.TrueString)
                                {
                                    strQuery = strQuery + ",OvertimeStatus = '" + gStrOverTimeStatus + "'";
                                }
                            }
                            else
                            {
                                if (inOT_Eligible == bool.TrueString && InCompoffEligible == bool.TrueString)
                                {
                                    strOverTimeQuery = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + "";
                                    dtOverTimeStatus = objDatafunction.ExeQuery(strOverTimeQuery, "TA_Tbl_OverTimeStatus");
                                    if (dtOverTimeStatus.Rows.Count > 0)
                                    {
                                        strQuery = strQuery + ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                    }
                                    else
                                    {
                                        strQuery = strQuery + ",OvertimeStatus = 'Pending'";
                                    }
                                }
                                else if (inOT_Eligible == bool.TrueString || InCompoffEligible == bool.TrueString)
                                {
                                    strQuery = strQuery + ",OvertimeStatus =NULL";
                                }
                            }

                            // The EarlyEntry and LateExit columns record whether those
                            // calculations were switched on for this record, not whether the
                            // employee actually entered early or left late.
                            if(EarlyEntryCalc == 1)
                            {
                                strQuery = strQuery + ",EarlyEntry = 1";
                            }
                            else
                            {
                                strQuery = strQuery + ",EarlyEntry = 0";
                            }
                            if (lateExitCalc == 1)
                            {
                                strQuery = strQuery + ",LateExit = 1";
                            }
                            else
                            {
                                strQuery = strQuery + ",LateExit = 0";
                            }

                            strQuery = strQuery + ",HrsLess = '" + strLessHrs + "',HrsExtra = '" + strExtraHrs + 
                                "',ExtraMins = " + ((extraworkHours > 0) ? extraworkHours : 0) + ",OtMins = " + ((otMinsAfterLogic > 0) ? otMinsAfterLogic : 0) + 
                                ",TotalDays = " + ((dblDaysToWork > 0) ? dblDaysToWork : 0) + ",LeaveCode = '" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1 ";
                            strQuery = strQuery + ",LateExitHours ='" + strLateExitHours + "'";
                            strQuery = strQuery + ",LateExitMins =" + ((dblLateExitMins > 0) ? dblLateExitMins : 0);
                            strQuery = strQuery + ",LessHoursInMins = '" + ((_dblHoursDiff > 0) ? (_dblHoursDiff) : 0) + "'";
                            // The WHERE clause limits the update to this record's Process_Rec_ID.
                            strQuery = strQuery + " WHERE Process_Rec_ID = " + inProcess_Rec_ID;
                            if (strQuery != string.Empty)
                            {
                                // The whole statement is passed as one parameter to
                                // Proc_Ta_UpdateProcessedDataForService. Allowances are calculated
                                // only after the update call returns; if it throws, the catch
                                // below skips them.
                                OleDbParameter UpQuery = new OleDbParameter("@UpdateQuery", strQuery);
                                OleDbParameter[] arrParam = new OleDbParameter[1] { UpQuery };
                                objDatafunction.SP_Execute(arrParam, "Proc_Ta_UpdateProcessedDataForService");
                                CalculateDifferentAllowances(inEmployee_Code_Id, dtmCurrentDate, intShiftId, dblPhyHrsWork, strFNAttendanceCode, strANAttendanceCode, dtShiftWorkingHours);
                            }
                        }

                        catch (Exception ex)
                        {
                            WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData1); ProcessRecID : " + inProcess_Rec_ID
                  + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                        }

                    }
                    else
                    {
                        // Absent
                        blnNightShift_Flag = false;
                        // Exactly one punch exists in this branch, so the day is absent unless it
                        // is a weekly off or holiday. Clearing the start and end time strings
                        // keeps the shift-time columns out of the UPDATE unless a real shift sets
                        // them again.
                        strFNAttendanceCode = "Absent";
                        strANAttendanceCode = "Absent";
                        strAttendance = "Absent";
                        getStartTime = string.Empty;
                        getEndTime = string.Empty;
                        // Shift start and end, including the night-shift and 24-hour adjustments,
                        // are rebuilt only for a real working shift. Weekly offs, holidays and
                        // shift id 0 keep the empty strings.
                        if ((intShiftId != -1) && (intShiftId != 0) && strPunchTypes != "Y")
                        {
                            dtmShiftBeginDateTime = DateTime.Parse(strHoliday + " " + strShift_BeginTime);
                            dtmShiftEndDateTime = DateTime.Parse(strHoliday + " " + strEndTime);

                            getStartTime = dtmShiftBeginDateTime.ToString("hh:mm:ss tt");
                            getEndTime = dtmShiftEndDateTime.ToString("hh:mm:ss tt");
                            if (getStartTime.Substring(9, 2) == "PM" && getEndTime.Substring(9, 2) == "AM")
                            {
                                blnNightShift_Flag = true;
                                dtmShiftEndDateTime = dtmShiftEndDateTime.AddDays(1);
                            }
                            if (bln24Shift == true)
                            {
                                dtmShiftEndDateTime = dtmShiftEndDateTime.AddDays(1);
                            }

                            // Late entry is computed only for an in punch with no out punch; a
                            // lone out punch records no lateness.
                            if (blnInTime == true && blnOutTime == false)
                            {
                                TimeSpan tsLateIn = default(TimeSpan);
                                if (strinTimeString == "")
                                {
                                    strinTimeString = inInTime;
                                }

                                if (lateEntryCalc == 1)
                                {
                                    // The late-entry value here comes from CalculateLateEntry,
                                    // which receives the shift start, grace, second-half start and
                                    // both forms of the in punch. It is not recomputed inline as
                                    // in the two-punch branch.
                                    tsLateIn = CalculateLateEntry(inEmployee_Code_Id, dtmCurrentDate, strShift_BeginTime, strGraceTimeIn,
                                            strSecondHalfStart, In_Time_Span, dtInTimePunch, strHoliday);
                                    dblLateInMins = double.Parse(tsLateIn.TotalMinutes.ToString()); // For calculating difference Hours
                                    strLateIn = GetTotalHours(tsLateIn);
                                }
                                else
                                {
                                    dblLateInMins = 0;
                                    strLateIn = "00:00";
                                }
                            }

                        }
                        // The weekly-off and holiday labels are applied after the absent default,
                        // and the holiday label is applied last so it wins when both apply.
                        if (intShiftId == -1)
                        {
                            strFNAttendanceCode = strANAttendanceCode = strAttendance = "Weekly Off";

                        }
                        if (strPunchTypes == "Y")
                        {
                            strFNAttendanceCode = strANAttendanceCode = strAttendance = "Holiday";
                        }

                        try
                        {
                            string strUpdateSql = string.Empty;
                            strUpdateSql = "UPDATE TA_Tbl_ProcessedData SET Shift_Id = " + intShiftId + "";
                            // A missing in punch clears every in-related column. A missing out
                            // punch clears every out-related column together with all overtime and
                            // extra-hour columns, so values from an earlier run do not remain.
                            if (strinTimeString == string.Empty)
                            {
                                strUpdateSql = strUpdateSql + ",InTime = NULL,LateIn='00:00',LateInMins=0";
                                strUpdateSql = strUpdateSql + " ,Indate=NULL";
                                strUpdateSql = strUpdateSql + " ,Inpunch=NULL";
                            }
                            else
                            {
                                strUpdateSql = strUpdateSql + ",InTime = '" + strinTimeString + "',LateIn = '" + strLateIn + "',LateInMins = " + dblLateInMins + "";
                                strUpdateSql = strUpdateSql + " ,Indate='" + strInDate + "'";
                                strUpdateSql = strUpdateSql + " ,Inpunch='" + strAttpunch + "' ";
                            }
                            if (strOutTimeString == string.Empty)
                            {
                                strUpdateSql = strUpdateSql + ",OutTime = NULL,EarlyOut='00:00',EarlyOutMins=0,HrsExtra='00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT='00:00',OffOT='00:00',HolOT='00:00'";
                                strUpdateSql = strUpdateSql + " ,Outdate=NULL";
                                strUpdateSql = strUpdateSql + " ,Outpunch=NULL";
                            }
                            else
                            {
                                strUpdateSql = strUpdateSql + ",OutTime = '" + strOutTimeString + "'";
                                strUpdateSql = strUpdateSql + " ,Outdate='" + strOutDate + "'";
                                strUpdateSql = strUpdateSql + " ,Outpunch='" + strOutpunch + "'";
                            }

                            // Any recorded punch clears Status and, for "BL" records, resets the
                            // bonus leave, as in the two-punch path.
                            if (strinTimeString != string.Empty || strOutTimeString != string.Empty)
                            {
                                if (inStatus == "BL")
                                {
                                    ResetBonusLeave(inEmployee_Code_Id, dtmCurrentDate);
                                }
                                strUpdateSql = strUpdateSql + ",Status = NULL";
                            }
                            // What if there's no in time/out time and he's coming in for a Holiday?
                            if (strinTimeString == string.Empty && strOutTimeString == string.Empty)
                            {

                                if (inStatus == "BL")
                                {

                                    if (intHolidayId != 0)
                                    {
                                        strFNAttendanceCode = strANAttendanceCode = strAttendance = "Holiday";
                                        strUpdateSql = strUpdateSql + ",Status = NULL";
                                        ResetBonusLeave(inEmployee_Code_Id, dtmCurrentDate);
                                    }
                                    else if (intShiftId == -1)
                                    {
                                        strFNAttendanceCode = strANAttendanceCode = strAttendance = "Weekly Off";
                                        strUpdateSql = strUpdateSql + ",Status = NULL";
                                        ResetBonusLeave(inEmployee_Code_Id, dtmCurrentDate);
                                    }
                                    else if (dtLeaveAppliedDetails.Rows.Count > 0)
                                    {
                                        if (strLeaveType != string.Empty)
                                        {
                                            if (strLeaveType == "Leave")
                                            {
                                                if (strShortLeaveType != string.Empty)
                                                {
                                                    if (strLeaveDay == "Full Day")
                                                    {
                                                        dblDaysToWork = 1.0;
                                                    }
                                                    else if (strLeaveDay == "First Session")
                                                    {
                                                        strFNAttendanceCode = strShortLeaveType;
                                                        dblDaysToWork = 0.5;
                                                    }
                                                    else if (strLeaveDay == "Second Session")
                                                    {
                                                        strANAttendanceCode = strShortLeaveType;
                                                        dblDaysToWork = 0.5;
                                                    }
                                                    strAttendance = strShortLeaveType;
                                                }

                                            }
                                            else
                                            {

                                                strAttendance = strLeaveType;
                                                if (strLeaveDay == "Full Day")
                                                {
                                                    dblDaysToWork = 1.0;
                                                }
                                                else if (strLeaveDay == "First Session")
                                                {
                                                    strFNAttendanceCode = strLeaveType;
                                                    dblDaysToWork = 0.5;
                                                }
                                                else if (strLeaveDay == "Second Session")
                                                {
                                                    strANAttendanceCode = strLeaveType;
                                                    dblDaysToWork = 0.5;
                                                }

                                            }
                                        }
                                        strUpdateSql = strUpdateSql + ",LeaveCode = '" + strLeaveCode.Replace("'", "''") + "',Status = NULL";

                                        ResetBonusLeave(inEmployee_Code_Id, dtmCurrentDate);
                                    }
                                    else
                                    {
                                        strFNAttendanceCode = strANAttendanceCode = "Present";

                                    }

                                }
                            }

                            if (EarlyEntryCalc == 1)
                            {
                                strUpdateSql = strUpdateSql + ",EarlyEntry = 1";
                            }
                            else
                            {
                                strUpdateSql = strUpdateSql + ",EarlyEntry = 0";
                            }
                            if (lateExitCalc == 1)
                            {
                                strUpdateSql = strUpdateSql + ",LateExit = 1";
                            }
                            else
                            {
                                strUpdateSql = strUpdateSql + ",LateExit = 0";
                            }

                            // When early-out calculation is off and an out punch exists, EarlyOut
                            // is forced to zero so that an earlier value is not left in the row.
                            if (earlyOutCalc == 0)
                            {
                                if (strOutTimeString != string.Empty)
                                {
                                    strUpdateSql = strUpdateSql + ",EarlyOut = '00:00',EarlyOutMins=0";
                                }
                            }
                            
                            // WorkHrs is written from the shift hours for a real shift and set to
                            // NULL for weekly offs and shift id 0. The start and end columns are
                            // added only when the earlier block built them.
                            if (intShiftId > 0)
                            {
                                strUpdateSql = strUpdateSql + ",WorkHrs = '" + dtShiftWorkingHours.ToString("HH:mm") + "'";
                                if (getStartTime != "")
                                    strUpdateSql += ",Shift_StartTime = '" + DateTime.Parse(getStartTime).ToString("hh:mm tt") + "'";
                                if (getEndTime != "")
                                    strUpdateSql += ",Shift_EndTime = '" + DateTime.Parse(getEndTime).ToString("hh:mm tt") + "'";

                            }
                            else
                            {
                                strUpdateSql = strUpdateSql + ",WorkHrs = NULL";
                                if (getStartTime != "")
                                    strUpdateSql += ",Shift_StartTime = '" + DateTime.Parse(getStartTime).ToString("hh:mm tt") + "'";
                                if (getEndTime != "")
                                    strUpdateSql += ",Shift_EndTime = '" + DateTime.Parse(getEndTime).ToString("hh:mm tt") + "'";
                            }
                            // With only one punch there are no worked hours, so worked-time, break
                            // and lunch columns are zeroed, and HrsWork is set to NULL in the
                            // final clause.
                            strUpdateSql = strUpdateSql + ",HrsLess ='00:00'";
                            strUpdateSql = strUpdateSql + ",LateExitHours ='" + strLateExitHours + "'";
                            strUpdateSql = strUpdateSql + ",LateExitMins =" + dblLateExitMins;
                            strUpdateSql = strUpdateSql + ",LessHoursInMins = '" + _dblHoursDiff + "'";
                            strUpdateSql = strUpdateSql + ",BreakHrs = '00:00'";
                            strUpdateSql = strUpdateSql + ",LunchHrs = '00:00'";
                            strUpdateSql = strUpdateSql + ",HoursWorkInMins = '0'";
                            strUpdateSql = strUpdateSql + ",BreakHrsInMins = '0'";
                            strUpdateSql = strUpdateSql + ",LunchHrsInMins = '0'";
                            strUpdateSql = strUpdateSql + ",YearSettingId = '" + intYearSettingId + "'";
                            // Unlike the two-punch path, this branch writes the Attendance column
                            // from strAttendance, so it carries "Absent", "Weekly Off" or
                            // "Holiday". TotalDays is written as computed, without clamping.
                            strUpdateSql = strUpdateSql + ",HrsWork = NULL,Attendance =N'" + strAttendance.Replace("'", "''") + "',FNAttendanceCode =N'" + strFNAttendanceCode.Replace("'", "''") + "',ANAttendanceCode =N'" + strANAttendanceCode.Replace("'", "''") + "',TotalDays = " + dblDaysToWork + ",ProcessFlag = 1 WHERE Process_Rec_ID = " + inProcess_Rec_ID;
                            if (strUpdateSql != string.Empty)
                            {
                                OleDbParameter UpQuery = new OleDbParameter("@UpdateQuery", strUpdateSql);
                                OleDbParameter[] arrParam = new OleDbParameter[1] { UpQuery };
                                objDatafunction.SP_Execute(arrParam, "Proc_Ta_UpdateProcessedDataForService");
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData2); ProcessRecID : " + inProcess_Rec_ID
                   + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                        }
                    }
                    // The late-in attendance update runs after either punch branch, once the
                    // processed row has been written.
                    UpdateAttendanceLateIn(inEmployee_Code_Id, dtmCurrentDate, gintCompanyId);
                }
                else
                {
                    // With no punches, the shift, holiday, leave and additional week-off results
                    // gathered above are passed on, so that method can classify the day without
                    // repeating the lookups.
                    UpdateAttendance_PunchesNotAvailed(inProcess_Rec_ID, inEmployee_Id, inEmployee_Code_Id, inDate, isWeeklyOffHoursCalculated, intYearSettingId, intShiftId, dtmCurrentDate, dtShiftData, dtShiftWorkingHours, strShiftEffectiveHours, intAdditionalWeekOff, intHolidayId,
                        dtLeaveAppliedDetails, EarlyEntryCalc, lateExitCalc, strLeaveCode, strLeaveType);
                }

                // This runs on every path that was not cut short by an early return, with or
                // without punches.
                UpdateAttendanceAsAbsentOnOffAndHolidayDates(inEmployee_Code_Id, dtmCurrentDate, gintCompanyId);
            }
            catch (Exception ex)
            {
                // Any exception that escapes the inner try blocks, such as a bad date or time
                // string, is logged with the record and employee ids, and the row may then be left
                // unchanged.
                WriteErrorToEventLog("DataProcess", "function : FlexibleHoursCalculation(); ProcessRecID : " + inProcess_Rec_ID
                   + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
            }
        }
    }
}
