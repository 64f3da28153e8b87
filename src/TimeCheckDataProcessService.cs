/*
 * Works out one employee's attendance for one day on a fixed shift and writes it to the
 * TA_Tbl_ProcessedData row named by the process record id. It settles the day type first: holiday
 * by stored procedure, weekly off by shift id -1 or an extra week-off check, then leave sessions.
 * It then reads the first-in and last-out punches. With both punches it derives half-day codes,
 * net worked minutes, late-in, early-out, shortfall, extra time and overtime; with one it writes a
 * reduced row; with none it calls UpdateAttendance_PunchesNotAvailed. Class fields such as
 * NormalOTmins, strNormalOT and strLeaveDay carry values between these steps.
 */
using System;
using System.Data;
using System.ServiceProcess;
using System.Data.OleDb;


namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        /// <summary>
        /// Takes one process record and its day context. inDate is parsed with DateTime.Parse, so
        /// it must be in a form the current culture accepts. inOT_Eligible and InCompoffEligible
        /// are compared with the text "True", inStatus with "BL", and inHolidayOnWeeklyOff with
        /// "WeeklyOff". inShftWeekOffOverTime and inShftHolyOverTime are the rates handed to
        /// GetOvertimeDetails for weekly-off and holiday work. levelId must be numeric, because it
        /// goes through long.Parse when the closing-time query is built.
        /// </summary>
        private void NonFlexibleHoursCalculation(Int64 inProcess_Rec_ID, int inEmployee_Id, String inEmployee_Code_Id, string inDate, string inInTime, string inOT_Eligible, string inStatus, double inShftWeekOffOverTime, double inShftHolyOverTime, string inHolidayOnWeeklyOff, Int64 inShiftSettingsId, string inIsOTRoundOff, string levelId, string InCompoffEligible, int EarlyEntryCalc, int lateExitCalc)
        {
            // Every step below that has its own try logs and returns early, leaving the row
            // without its UPDATE. Only exceptions thrown outside those inner blocks reach the
            // catch at the end, such as a parse failure in the attendance or overtime arithmetic.
            // That catch also reports the record through Proc_Ta_SkipErroredDataForService.
            try
            {
                //------------OverTime special claim----------------
                NormalOTmins = 0;
                // These overtime fields are not locals, so they still hold the previous record's
                // values on entry. The UPDATE writes Spec_OTmins1/2 and strspecialOT1/2 on every
                // two-punch path, including those where no overtime routine runs, so they must
                // start at zero here.
                Spec_OTmins1 = 0;
                Spec_OTmins2 = 0;
                strspecialOT1 = "00:00";
                strspecialOT2 = "00:00";
                strNormalOT = "00:00";
                //--------------------------------

                bool blnFirst = false;
                // blnFirst and blnLast record whether a first-in and a last-out punch were found.
                // They matter only on the one-punch path, where an in punch without an out punch
                // still gets late-entry minutes.
                bool blnLast = false;
                bool Is24HrsShift = false;
                // Set only when a temporary closing time shortens the expected working hours. The
                // UPDATE then writes WorkHrs from strTotDuration instead of from dtTotalDuration.
                bool isTotDurationChanged = false;
                string strAttendance = string.Empty;
                // strAttndCode is the first-half code written to FNAttendanceCode and
                // strAttndCode2 the second-half code written to ANAttendanceCode. Both start as
                // Absent and are overwritten in turn by the holiday, weekly-off, leave and punch
                // tests, so the last writer wins.
                string strAttndCode = "Absent";
                string strAttndCode2 = "Absent";
                // shftStrtDateTime is filled from Shift_FirstHalf_EndTime and shftEndTime from
                // Shift_SecondHalf_StartTime. Convert.ToDateTime of time-only text gives the
                // current date with that time.
                DateTime shftStrtDateTime = new DateTime();
                DateTime shftEndTime = new DateTime();
                DataTable dtTime = new DataTable();

                string strShftSeq = string.Empty;
                string strShftEndSeq = string.Empty;
                string strLeaveCode = string.Empty;

                int YearsettingsID = 0;
                int ShiftNo = 0;

                DateTime dtCurrDate = new DateTime();
                DataTable dtShftDetails = new DataTable();
                // Carries the expected working hours as a time of day. For example, 08:30 read
                // from Shift_TotalWorkingHours later becomes 8 × 60 + 30 = 510 minutes. It is
                // filled only on a normal working day; on a holiday or weekly off it stays at
                // midnight of year one, so its hour and minute are both zero. Half-day leave,
                // permission and closing time replace or reduce it further down.
                DateTime dtTotalDuration = new DateTime();
                string strTotDuration = "00:00";
                // Never changed in this method, so in the straight-shift test the required span is
                // zero minutes: any last out at or after the first in counts as Present.
                string strTotDurationForPermissionHrs = "00:00";

                // DateTime.Parse uses the current culture. Text it cannot read throws here, and
                // the outer catch records the error.
                dtCurrDate = DateTime.Parse(inDate);
                // YearsettingsID is only stored back into the YearSettingId column of both UPDATE
                // forms.
                YearsettingsID = GetYearSettingId(dtCurrDate);

                string strFromDate1 = string.Empty;
                // strFromDate1 is the day as yyyy-MM-dd. It is the date half of every
                // date-plus-time string built below, and the date passed to the stored procedures
                // and punch lookups.
                strFromDate1 = dtCurrDate.ToString("yyyy-MM-dd");

                int incompleteWeeklyOff = 0;
                // The result is compared only with 0 and 1. Any non-zero value stops the shift
                // details from being applied as a working day. The value 1 marks the day Weekly
                // Off, here and again in the overtime and UPDATE branches.
                incompleteWeeklyOff = CheckAdditionalWeekOff(dtCurrDate, inEmployee_Code_Id);

                // A shift id of -1 is treated as a weekly off throughout. Only ids above zero get
                // late-in, early-out and expected-hours processing on the two-punch path.
                ShiftNo = GetShiftId(inEmployee_Id, dtCurrDate, inEmployee_Code_Id);
                Int32 intCheckHoliday = 0;
                try
                {
                    // The holiday check passes holiday type G, the date and the employee's numeric
                    // id. Any non-zero return marks both halves Holiday.
                    OleDbParameter parFromDateOnCheckHoliday = new OleDbParameter("@FromDate", strFromDate1);
                    OleDbParameter parHolidayType = new OleDbParameter("@HolidayType", "G");
                    OleDbParameter parEmployeeAutoId = new OleDbParameter("@EmployeeAutoId", inEmployee_Id);
                    OleDbParameter[] parameterArr = new OleDbParameter[3] { parFromDateOnCheckHoliday, parHolidayType, parEmployeeAutoId };
                    intCheckHoliday = objDatafunction.SP_ExecuteWithReturn(parameterArr, "Proc_TA_CheckHolidayForService");
                    if (intCheckHoliday != 0)
                    {
                        strAttndCode2 = "Holiday";
                        strAttndCode = "Holiday";
                    }
                }
                catch (Exception ex)
                {
                    // A failed holiday lookup stops processing of this record. Nothing is written
                    // to TA_Tbl_ProcessedData and the outer catch is not reached.
                    WriteErrorToEventLog("DataProcess", "Proc.Name: Proc_TA_CheckHolidayForService(" + inProcess_Rec_ID + "," + inEmployee_Id + "," + strFromDate1 + "); Error : " + ex.ToString());
                    return;
                }

                try
                {
                    // The shift row is loaded even on holidays and weekly offs, because the punch
                    // branch below reads start, end, break and grace columns from it whatever the
                    // day type. Only row 0 is ever read.
                    dtShftDetails = GettingShiftDetailsUsingShiftId(ShiftNo);

                    // Expected hours, the half boundaries and the 24-hour flag are taken only on a
                    // working day: a real shift, no holiday and no extra week-off. On other days
                    // they keep their defaults, so the expected duration starts at zero.
                    if ((ShiftNo != -1) && (intCheckHoliday == 0) && (incompleteWeeklyOff == 0))
                    {
                        if (dtShftDetails.Rows.Count > 0)
                        {
                            // Each column is read only when it is neither DBNull nor empty text,
                            // so a blank setting leaves the default instead of throwing in the
                            // conversion.
                            if ((dtShftDetails.Rows[0]["Shift_TotalWorkingHours"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_TotalWorkingHours"]) != string.Empty))
                            {
                                dtTotalDuration = Convert.ToDateTime(dtShftDetails.Rows[0]["Shift_TotalWorkingHours"]);
                            }

                            if ((dtShftDetails.Rows[0]["Shift_FirstHalf_EndTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_FirstHalf_EndTime"]) != string.Empty))
                            {
                                shftStrtDateTime = Convert.ToDateTime(dtShftDetails.Rows[0]["Shift_FirstHalf_EndTime"]);
                            }

                            if ((dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"]) != string.Empty))
                            {
                                shftEndTime = Convert.ToDateTime(dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);
                            }

                            if ((dtShftDetails.Rows[0]["24HrsShift"] != DBNull.Value) && (dtShftDetails.Rows[0]["24HrsShift"].ToString() != string.Empty))
                            {
                                // The 24-hour flag later moves the shift end, the temporary
                                // closing time and the early-out limit to the next day.
                                Is24HrsShift = Convert.ToBoolean(dtShftDetails.Rows[0]["24HrsShift"]);
                            }
                        }
                    }
                    else
                    {
                        // A holiday with a shift id also lands in this else branch. Its codes were
                        // already set to Holiday above, so only the weekly-off cases need setting
                        // here.
                        if ((ShiftNo == -1) || (incompleteWeeklyOff == 1))
                        {
                            strAttndCode2 = "Weekly Off";
                            strAttndCode = "Weekly Off";
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "Function : NonFlexibleHoursCalculation(Shift); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }

                //------------------LeaveManagement------------------

                strLeaveDay = string.Empty;
                string strLeaveType = string.Empty;
                string strLeaveCategory = string.Empty;

                DataTable dtLeaveTime = new DataTable();
                try
                {
                    // Leave rows for the day are applied one by one. strLeaveDay and
                    // strLeaveCategory are overwritten on each row, so with several rows the
                    // values from the last row win for later steps. Each row sets only the
                    // half-day codes its sessions cover.
                    dtLeaveTime = CheckLeaveAppliedorNot(inEmployee_Code_Id, dtCurrDate);

                    if (dtLeaveTime.Rows.Count > 0)
                    {
                        for (int k = 0; k < dtLeaveTime.Rows.Count; k++)
                        {
                            // CheckLeave yields the session text that later steps compare against:
                            // Full Day, First Session or Second Session.
                            strLeaveDay = CheckLeave(dtCurrDate, Convert.ToString(dtLeaveTime.Rows[k]["Leave_FromDate"]),
                                Convert.ToString(dtLeaveTime.Rows[k]["Leave_ToDate"]), Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]), Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]));

                            strLeaveCategory = GetLeaveCategory(Convert.ToString(dtLeaveTime.Rows[k]["Type"]));

                            // For the Leave category the code is the leave type's name, looked up
                            // from LeaveType_id. For any other category, including an empty one,
                            // the category text itself becomes the code.
                            if (strLeaveCategory != string.Empty && strLeaveCategory == "Leave")
                            {
                                // A DBNull LeaveType_id becomes empty text, so int.Parse throws.
                                // The catch below then logs and returns without updating the row.
                                if (int.Parse(Convert.ToString(dtLeaveTime.Rows[k]["LeaveType_id"])) > 0)
                                {
                                    strLeaveType = GetLeaveType(int.Parse(Convert.ToString(dtLeaveTime.Rows[k]["LeaveType_id"])));

                                    // Session pairs map to halves. First half to Second half
                                    // covers both codes, First half to First half only the
                                    // first-half code, and Second half to Second half only the
                                    // second-half code. Any other pairing leaves the codes as they
                                    // were.
                                    if (Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]) == "Second half")
                                    {
                                        strAttndCode = strAttndCode2 = strLeaveType;
                                    }
                                    else if (Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]) == "First half")
                                    {
                                        strAttndCode = strLeaveType;
                                    }
                                    else if (Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]) == "Second half" && Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]) == "Second half")
                                    {
                                        strAttndCode2 = strLeaveType;
                                    }
                                }
                            }
                            else
                            {
                                if (Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]) == "Second half")
                                {
                                    strAttndCode = strAttndCode2 = strLeaveCategory;
                                }
                                else if (Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]) == "First half" && Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]) == "First half")
                                {
                                    strAttndCode = strLeaveCategory;
                                }
                                else if (Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionFrom"]) == "Second half" && Convert.ToString(dtLeaveTime.Rows[k]["Leave_SessionTo"]) == "Second half")
                                {
                                    strAttndCode2 = strLeaveCategory;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure anywhere in the leave lookup aborts the record before any punch is
                    // read.
                    WriteErrorToEventLog("DataProcess", "ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }
                //-----------------------------------------------

                string strPunchInTime = string.Empty;
                string strPunchOutTime = string.Empty;
                string strLateIn = "00:00";
                string strEarlyout = "00:00";
                string strEarlyIn = "00:00";
                string strLateOut = "00:00";
                // The int-prefixed names hold minute counts as doubles, and the str-prefixed ones
                // hold HH:mm text. Each pair is written to the minutes column and the text column
                // of the same measure.
                double intLateIn = 0;
                double intEarlyOut = 0;
                double intExtraMins = 0;
                // totalDays is the day count written to TotalDays: 1 by default, and 0.5 when
                // leave covers one session.
                double totalDays = 1;
                double intEarlyIn = 0;
                double intLateOut = 0;
                double dblExtraMins = 0;

                string strFirstIn = string.Empty;
                string strLastOut = string.Empty;
                string strInpunchType = string.Empty;
                string strOutpunchType = string.Empty;
                string strInDate = string.Empty;
                string strOutDate = string.Empty;

                DateTime dtDInTime = new DateTime();
                DateTime dtDOutTime = new DateTime();

                string strFirstHalfEndTime = string.Empty;
                string strSecondHalfStartTime = string.Empty;

                // autoFlag becomes Y on a holiday. Every late-in, early-out, early-entry,
                // shortfall and normal-overtime step checks it and is skipped or zeroed when it is
                // set.
                string autoFlag = "N";

                try
                {
                    // GetFirstIn returns the punch as date-time text, or empty text when there is
                    // none. strPunchInTime and strInDate are the culture's short time and short
                    // date forms of it. Later tests read the last two characters of strFirstIn as
                    // AM or PM, so they depend on a 12-hour format.
                    strFirstIn = GetFirstIn(inEmployee_Code_Id, strFromDate1);
                    strInpunchType = GetFirstInPunchType(inEmployee_Code_Id, strFromDate1);
                    if (strFirstIn != string.Empty)
                    {
                        dtDInTime = DateTime.Parse(strFirstIn);
                        strPunchInTime = dtDInTime.ToShortTimeString();
                        strInDate = dtDInTime.ToShortDateString();
                        blnFirst = true;
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "Function : NonFlexibleHoursCalculation(GetFirstIn); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }
                try
                {
                    // The last-out lookup also takes the shift id, unlike the first-in lookup.
                    strLastOut = GetLastOut(inEmployee_Code_Id, strFromDate1, ShiftNo);
                    strOutpunchType = GetLastOutPunchType(inEmployee_Code_Id, strFromDate1);

                    if (strLastOut != string.Empty)
                    {
                        // strPunchOutTime keeps only the time of day. Comparisons that need the
                        // date use dtDOutTime or strLastOut.
                        dtDOutTime = DateTime.Parse(strLastOut);
                        strPunchOutTime = dtDOutTime.ToShortTimeString();
                        strOutDate = dtDOutTime.ToShortDateString();
                        blnLast = true;
                    }
                }
                catch (Exception ex)
                {
                    WriteErrorToEventLog("DataProcess", "Function : NonFlexibleHoursCalculation(GetLastOut); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                    return;
                }

                // The record splits three ways here. Both punches go through the full calculation.
                // Exactly one punch takes the reduced update in the else at the end of that
                // branch. No punch at all is handed to UpdateAttendance_PunchesNotAvailed.
                if ((strFirstIn != string.Empty) || (strLastOut != string.Empty))
                {
                    TimeSpan tsTmIN = new TimeSpan();
                    if (strPunchInTime != string.Empty)
                    {
                        // tsTmIN is the in punch's time of day and is used only by
                        // CalculateLateEntry on the one-punch path.
                        tsTmIN = DateTime.Parse(strPunchInTime).TimeOfDay;
                    }

                    // strShfthrsMins holds Shift_StartTime and strShftDur holds Shift_EndTime. The
                    // break, grace and overtime-limit strings default to 00:00 so that later
                    // parsing works when a column is blank. strFirstHalfEndTime and
                    // strSecondHalfStartTime default to empty text instead.
                    string strShfthrsMins = string.Empty;
                    string strShftDur = string.Empty;
                    string strGraceInTime = "00:00";
                    string strGraceOutTime = "00:00";
                    string strMinOt = "00:00";
                    string strMaxOt = "00:00";
                    string strBreakFromTime = "00:00";
                    string strBreakToTime = "00:00";
                    string strLunchFromTime = "00:00";
                    string strLunchToTime = "00:00";
                    string strBreak3FromTime = "00:00";
                    string strBreak3ToTime = "00:00";
                    // strWrkOt is the working-day overtime rate; zero switches off normal
                    // overtime. blnShiftType true means breaks follow the shift's schedule, false
                    // means they come from break punches. isstraightShift selects the single-block
                    // attendance rules.
                    double strWrkOt = 0;
                    double dblWeekOffOT = 0;
                    double dblHolidayOT = 0;
                    double dblBreakMins = 0;
                    bool blnShiftType = true;
                    bool isstraightShift = false;

                    if (dtShftDetails.Rows.Count > 0)
                    {
                        if ((dtShftDetails.Rows[0]["Shift_StartTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_StartTime"]) != string.Empty))
                        {
                            strShfthrsMins = Convert.ToString(dtShftDetails.Rows[0]["Shift_StartTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_EndTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_EndTime"]) != string.Empty))
                        {
                            strShftDur = Convert.ToString(dtShftDetails.Rows[0]["Shift_EndTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_BreakStartTime1"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakStartTime1"]) != string.Empty))
                        {
                            strBreakFromTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakStartTime1"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_BreakEndTime1"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakEndTime1"]) != string.Empty))
                        {
                            strBreakToTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakEndTime1"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_BreakStartTime2"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakStartTime2"]) != string.Empty))
                        {
                            strLunchFromTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakStartTime2"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_BreakEndTime2"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakEndTime2"]) != string.Empty))
                        {
                            strLunchToTime = dtShftDetails.Rows[0]["Shift_BreakEndTime2"].ToString();
                        }

                        if ((dtShftDetails.Rows[0]["Shift_BreakStartTime3"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakStartTime3"]) != string.Empty))
                        {
                            strBreak3FromTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakStartTime3"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_BreakEndTime3"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakEndTime3"]) != string.Empty))
                        {
                            strBreak3ToTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_BreakEndTime3"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_GraceInTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_GraceInTime"]) != string.Empty))
                        {
                            strGraceInTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_GraceInTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_GraceOutTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_GraceOutTime"]) != string.Empty))
                        {
                            strGraceOutTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_GraceOutTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_WorkingDay_OverTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_WorkingDay_OverTime"]) != string.Empty))
                        {
                            strWrkOt = Convert.ToDouble(dtShftDetails.Rows[0]["Shift_WorkingDay_OverTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_MinTimeOT"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_MinTimeOT"]) != string.Empty))
                        {
                            strMinOt = Convert.ToString(dtShftDetails.Rows[0]["Shift_MinTimeOT"]);
                        }

                        // strFirstHalfEndTime is later tested for an AM or PM ending, so its
                        // stored text form matters, not just its value.
                        if ((dtShftDetails.Rows[0]["shift_FirstHalf_EndTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["shift_FirstHalf_EndTime"]) != string.Empty))
                        {
                            strFirstHalfEndTime = Convert.ToString(dtShftDetails.Rows[0]["shift_FirstHalf_EndTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"]) != string.Empty))
                        {
                            strSecondHalfStartTime = Convert.ToString(dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);
                        }

                        if ((dtShftDetails.Rows[0]["Shift_MaxTimeOT"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["Shift_MaxTimeOT"]) != string.Empty))
                        {
                            strMaxOt = Convert.ToString(dtShftDetails.Rows[0]["Shift_MaxTimeOT"]);
                        }

                        if ((dtShftDetails.Rows[0]["ShiftType"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["ShiftType"]) != string.Empty))
                        {
                            blnShiftType = Convert.ToBoolean(dtShftDetails.Rows[0]["ShiftType"]);
                        }
                        if ((dtShftDetails.Rows[0]["isStraightShift"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["isStraightShift"]) != string.Empty))
                            isstraightShift = Convert.ToBoolean(dtShftDetails.Rows[0]["isStraightShift"]);

                        // BreakMins is the fixed break deducted only for straight shifts.
                        if ((dtShftDetails.Rows[0]["BreakMins"] != DBNull.Value) && (Convert.ToString(dtShftDetails.Rows[0]["BreakMins"]) != string.Empty))
                            dblBreakMins = Convert.ToDouble(dtShftDetails.Rows[0]["BreakMins"]);
                    }

                    // When the first package id is 128 or 153, working-day overtime is switched on
                    // with a rate of 1, whatever the shift says.
                    if (strPackageID != null)
                        if (strPackageID.Length > 0)
                            if (strPackageID[0] != null)
                                if ((strPackageID[0] == "128") || (strPackageID[0] == "153")) strWrkOt = 1;

                    // Repeats the holiday codes and sets autoFlag, which the punch rules below
                    // consult.
                    if (intCheckHoliday != 0)
                    {
                        autoFlag = "Y";
                        strAttndCode2 = "Holiday";
                        strAttndCode = "Holiday";
                    }

                    // With both punches present, the full calculation runs and ends in a single
                    // UPDATE followed by the allowance calculation.
                    if (strPunchInTime != string.Empty && strPunchOutTime != string.Empty)
                    {
                        bool isNightShift = false;
                        bool isFirstHalfEndNextDay = false;

                        DateTime shiftStartTime = new DateTime();
                        DateTime shiftEndtime = new DateTime();
                        DateTime shiftFirsthalfastTime = new DateTime();

                        // Shift start, end and first-half end are anchored to the record's date.
                        // If a column was blank, the text is only the date and a space, which
                        // parses to midnight of that day.
                        string shftStrTmCompare = strFromDate1 + " " + strShfthrsMins;
                        shiftStartTime = DateTime.Parse(shftStrTmCompare);

                        string shftEndTmCompare = strFromDate1 + " " + strShftDur;
                        shiftEndtime = DateTime.Parse(shftEndTmCompare);

                        string firstHalfFromTimecompare = strFromDate1 + " " + strFirstHalfEndTime;
                        shiftFirsthalfastTime = DateTime.Parse(firstHalfFromTimecompare);

                        String shifttimes = shiftStartTime.ToString("hh:mm:ss tt");
                        String shifttime = shiftEndtime.ToString("hh:mm:ss tt");

                        // The "hh:mm:ss tt" form puts the AM/PM designator at index 9, e.g.
                        // "10:00:00 PM". A PM start with an AM end, such as 22:00 to 06:00, means
                        // the shift crosses midnight. In that case isNightShift is set and the end
                        // moves to the next day. This relies on the current culture giving a
                        // two-letter designator. Without one the text is eight characters long and
                        // Substring throws.
                        if (shifttimes.Substring(9, 2) == "PM" && shifttime.Substring(9, 2) == "AM")
                        {
                            isNightShift = true;
                            shiftEndtime = shiftEndtime.AddDays(1);
                        }

                        // A 24-hour shift always ends on the following day.
                        if (Is24HrsShift)
                        {
                            shiftEndtime = shiftEndtime.AddDays(1);
                        }

                        // strFirstHalfEndTime must end with AM or PM for this test. A PM start
                        // with an AM first-half end puts the first-half end on the next day, and
                        // isFirstHalfEndNextDay records that. When the shift starts PM and the
                        // first-half end is empty, Substring throws and the outer catch marks the row.
                        if (shifttimes.Substring(shifttimes.Length - 2, 2) == "PM" && strFirstHalfEndTime.Substring(strFirstHalfEndTime.Length - 2, 2) == "AM")
                        {
                            isFirstHalfEndNextDay = true;
                            shiftFirsthalfastTime = shiftFirsthalfastTime.AddDays(1);
                        }

                        // A straight shift has one code for both halves, decided from the full
                        // in-to-out span. Holidays keep their Holiday codes.
                        if (isstraightShift)
                        {
                            if (autoFlag != "Y")
                            {
                                TimeSpan tsPermissionHrs = TimeSpan.Parse(strTotDurationForPermissionHrs);

                                if (strFirstIn != "" && strLastOut != string.Empty)
                                {
                                    DateTime intm = DateTime.Parse(strLastOut);
                                    TimeSpan ts3 = intm.Subtract(DateTime.Parse(strFirstIn));
                                    strAttndCode = strAttndCode2 = (ts3.TotalMinutes >= tsPermissionHrs.TotalMinutes ? "Present" : "Absent");
                                }
                            }
                        }
                        else
                        {
                            // Split-shift rules, skipped for full-day leave. With the first-half
                            // end at 13:00, an in punch at 09:05 gives ts3 = −235 minutes and the
                            // first half is Present. An in punch at 13:30 gives +30 and Absent.
                            // Both values are re-parsed from short time text, so only the time of
                            // day is compared.
                            if (strLeaveDay != "Full Day")
                            {
                                if (strFirstHalfEndTime != "")
                                {
                                    DateTime intm = DateTime.Parse(strFirstIn);
                                    intm = DateTime.Parse(intm.ToShortTimeString());
                                    DateTime bkFromTime = DateTime.Parse(strFirstHalfEndTime);
                                    TimeSpan ts3 = intm.Subtract(DateTime.Parse(bkFromTime.ToShortTimeString()));
                                    if (isNightShift)
                                    {
                                        // Night shift with a PM in punch and an AM first-half end.
                                        // After the re-parse both times fall on the same date, so
                                        // Present needs the in time of day to be later than the
                                        // first-half end. Start 22:00, first-half end 02:00 and an
                                        // in punch at 21:55 give ts3 = +19:55, so the first half
                                        // is Present.
                                        if (strFirstIn.Substring(strFirstIn.Length - 2, 2) == "PM" && strFirstHalfEndTime.Substring(strFirstHalfEndTime.Length - 2, 2) == "AM")
                                        {
                                            intm = DateTime.Parse(strFirstIn);
                                            intm = DateTime.Parse(intm.ToShortTimeString());
                                            bkFromTime = DateTime.Parse(strFirstHalfEndTime);
                                            bkFromTime = bkFromTime.AddDays(1);
                                            ts3 = intm.Subtract(DateTime.Parse(bkFromTime.ToShortTimeString()));
                                            strAttndCode = (ts3.TotalMinutes > 0 ? "Present" : "Absent");
                                        }
                                        else if (isFirstHalfEndNextDay)
                                        {
                                            // isFirstHalfEndNextDay case: Present when the in punch falls
                                            // between the shift start and the next-day first-half
                                            // end, compared as full dates.
                                            strAttndCode = (DateTime.Parse(strFirstIn) >= shiftStartTime && DateTime.Parse(strFirstIn) <= shiftFirsthalfastTime ? "Present" : "Absent");
                                        }
                                        else
                                        {
                                            strAttndCode = (ts3.TotalMinutes < 0 ? "Present" : "Absent");
                                        }
                                    }
                                    else
                                    {
                                        strAttndCode = (ts3.TotalMinutes < 0 ? "Present" : "Absent");
                                    }
                                }
                                // The second half is Present when the last out is later than the
                                // second-half start on the right date. For a night shift whose
                                // second half starts in the AM, that start is placed on the next
                                // day. For shift 22:00–06:00 with the second half at 02:00, an out
                                // at 06:05 the next morning gives +245 minutes and Present.
                                if (strSecondHalfStartTime != string.Empty)
                                {
                                    if (isNightShift)
                                    {
                                        if (strSecondHalfStartTime.Substring(strSecondHalfStartTime.Length - 2, 2) == "AM")
                                        {
                                            DateTime dtmLastOut = Convert.ToDateTime(strLastOut);
                                            DateTime dtmNextDate = dtCurrDate.AddDays(1);
                                            TimeSpan tsAfterSecondHalfStart = dtmLastOut.Subtract(Convert.ToDateTime(dtmNextDate.ToString("yyyy-MM-dd") + " " + strSecondHalfStartTime));
                                            strAttndCode2 = (tsAfterSecondHalfStart.TotalMinutes > 0 ? "Present" : "Absent");
                                        }
                                        else
                                        {
                                            DateTime dtmLastOut = Convert.ToDateTime(strLastOut);
                                            TimeSpan tsAfterSecondHalfStart = dtmLastOut.Subtract(Convert.ToDateTime(dtCurrDate.ToString("yyyy-MM-dd") + " " + strSecondHalfStartTime));
                                            strAttndCode2 = (tsAfterSecondHalfStart.TotalMinutes > 0 ? "Present" : "Absent");
                                        }
                                    }
                                    else
                                    {
                                        DateTime dtmLastOut = Convert.ToDateTime(strLastOut);
                                        TimeSpan tsAfterSecondHalfStart = dtmLastOut.Subtract(Convert.ToDateTime(dtCurrDate.ToString("yyyy-MM-dd") + " " + strSecondHalfStartTime));
                                        strAttndCode2 = (tsAfterSecondHalfStart.TotalMinutes > 0 ? "Present" : "Absent");
                                    }
                                }
                            }
                        }

                        // The weekly-off and holiday rates come from the caller and are used only
                        // in the holiday and weekly-off overtime calls below.
                        dblWeekOffOT = inShftWeekOffOverTime;
                        dblHolidayOT = inShftHolyOverTime;

                        string dayofWorkingHrs2 = string.Empty;
                        double dayofWorkingHrs = 0;
                        string strHrsless = "00:00";
                        string strHrsExtra = "00:00";
                        string strHrsOT = "00:00";
                        string strNormOT = "00:00";
                        string strDayOFFot = "00:00";
                        string strHolOT = "00:00";
                        double holOTMins = 0;
                        double dayOfot = 0;
                        double nrmlot = 0;
                        double dblLunchMins = 0;
                        TimeSpan tsLateExitOT = new TimeSpan();
                        TimeSpan tsEarlyEntryOT = new TimeSpan();
                        TimeSpan maxOTTime = new TimeSpan();
                        TimeSpan minOTTime = new TimeSpan();
                        string otEligibleFlag = "N";
                        double otMins = 0;
                        TimeSpan tsWorked = new TimeSpan();

                        // Only the first permission row is used. The row table and the From and To
                        // times are class fields, read later only after checking that a row
                        // exists. A permission covering the shift end stops work at the permission
                        // start. An in punch inside the permission moves the in time to the
                        // permission end. A permission wholly inside the punches subtracts
                        // No_Of_Hours: in 09:00, out 18:00 and permission 11:00–12:00 with 01:00
                        // give 540 − 60 = 480 minutes.
                        dtPermissionEndtime = CheckPermissionAppliedorNot(inEmployee_Code_Id, dtCurrDate);
                        if (dtPermissionEndtime.Rows.Count > 0)
                        {
                            dtmPermissionFromDateTime = DateTime.Parse(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                            dtmPermissionToDateTime = DateTime.Parse(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));

                            if (shiftEndtime >= dtmPermissionFromDateTime && shiftEndtime <= dtmPermissionToDateTime)
                            {
                                if (dtDOutTime > dtmPermissionFromDateTime)
                                    tsWorked = dtmPermissionFromDateTime.Subtract(dtDInTime);
                                else if (dtDOutTime >= dtDInTime)
                                    tsWorked = dtDOutTime.Subtract(dtDInTime);
                            }
                            else if (dtDInTime >= dtmPermissionFromDateTime && dtDInTime <= dtmPermissionToDateTime)
                            {
                                // This overwrites dtDInTime itself. The late-in test, early-entry
                                // overtime and GetOvertimeDetails calls below therefore all see
                                // the permission end as the in time.
                                dtDInTime = DateTime.Parse(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                tsWorked = dtDOutTime.Subtract(dtDInTime);
                            }
                            else if (dtmPermissionFromDateTime >= dtDInTime && dtmPermissionToDateTime <= dtDOutTime)
                            {
                                // No_Of_Hours is read as a time of day, so 01:30 subtracts 90
                                // minutes.
                                tsWorked = dtDOutTime.Subtract(dtDInTime) - Convert.ToDateTime(Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"])).TimeOfDay;
                            }
                            else if (dtDOutTime >= dtDInTime)
                            {
                                tsWorked = dtDOutTime.Subtract(dtDInTime);
                            }
                        }
                        else if (dtDOutTime >= dtDInTime)
                        {
                            tsWorked = dtDOutTime.Subtract(dtDInTime);
                        }
                        dayofWorkingHrs = tsWorked.TotalMinutes;

                        double dblTotalBreakMins = 0;
                        // Breaks are deducted only when the deduction leaves a non-negative total.
                        // Scheduled shifts use break 1 and break 3 from the shift; break 2 is
                        // passed as empty text, and lunch is taken separately below. Non-scheduled
                        // shifts take their total from break punches through
                        // Proc_Ta_TotalBreakHours. Holidays skip the scheduled deduction.
                        if (!isstraightShift)
                        {
                            if (blnShiftType)
                            {
                                if (autoFlag != "Y")
                                {
                                    dblTotalBreakMins = CalculateTotalBreakHours(strFromDate1, isNightShift, strBreakFromTime, strBreakToTime, "", "", strBreak3FromTime, strBreak3ToTime);
                                    if (dblTotalBreakMins > 0)
                                        if (dayofWorkingHrs - dblTotalBreakMins >= 0)
                                            dayofWorkingHrs = dayofWorkingHrs - dblTotalBreakMins;
                                }
                            }
                            else
                            {
                                OleDbParameter parClkEmpId = new OleDbParameter("@clk_empid", inEmployee_Code_Id);
                                OleDbParameter parClkDate = new OleDbParameter("@clk_date", strFromDate1);
                                OleDbParameter[] parameterArray = new OleDbParameter[2] { parClkEmpId, parClkDate };
                                dblTotalBreakMins = objDatafunction.SP_ExecuteWithReturn(parameterArray, "Proc_Ta_TotalBreakHours");

                                if (dblTotalBreakMins > 0)
                                    if (dayofWorkingHrs - dblTotalBreakMins >= 0)
                                        dayofWorkingHrs = dayofWorkingHrs - dblTotalBreakMins;
                            }
                        }

                        // Lunch and the fixed straight-shift break are deducted only when neither
                        // half is Absent. The extra week-off flag is looked up again and passed to
                        // Proc_Ta_ToGetLunchHours with the shift and level. A straight shift
                        // subtracts BreakMins without a floor, except on a holiday; the clamp
                        // after this block keeps the total from going below zero.
                        if (strAttndCode != "Absent" && strAttndCode2 != "Absent")
                        {
                            int isAddWeekOff = 0;
                            if (!isstraightShift)
                            {
                                isAddWeekOff = CheckAdditionalWeekOff(dtCurrDate, inEmployee_Code_Id);

                                OleDbParameter parEmpCodeId = new OleDbParameter("@EmployeeCodeId", inEmployee_Code_Id);
                                OleDbParameter parDate = new OleDbParameter("@Clockdate", strFromDate1);
                                OleDbParameter parShifId = new OleDbParameter("@ShiftId", ShiftNo);
                                OleDbParameter parLvlId = new OleDbParameter("@levelid", levelId);
                                OleDbParameter parAddWeekOff = new OleDbParameter("@addWeekOff", isAddWeekOff);

                                OleDbParameter[] parameterArray = new OleDbParameter[5] { parEmpCodeId, parDate, parShifId, parLvlId, parAddWeekOff };

                                dblLunchMins = objDatafunction.SP_ExecuteWithReturn(parameterArray, "Proc_Ta_ToGetLunchHours");

                                if (dblLunchMins > 0)
                                {
                                    if (dayofWorkingHrs - dblLunchMins >= 0)
                                    {
                                        dayofWorkingHrs = dayofWorkingHrs - dblLunchMins;
                                    }
                                }
                            }
                            else
                            {
                                if (strAttndCode2 != "Holiday" && strAttndCode != "Holiday")
                                    dayofWorkingHrs = dayofWorkingHrs - dblBreakMins;
                            }
                        }

                        if (dayofWorkingHrs < 0)
                            dayofWorkingHrs = 0;

                        // On a holiday, an employee who earns overtime or comp-off has all net
                        // worked minutes passed to GetOvertimeDetails as holiday overtime. The
                        // weekly-off rate is used instead when the holiday falls on shift id -1
                        // and the caller passes WeeklyOff. The result is read back from
                        // strNormalOT and NormalOTmins.
                        if (intCheckHoliday != 0)
                        {
                            strAttndCode2 = "Holiday";
                            strAttndCode = "Holiday";
                            autoFlag = "Y";
                            if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                if (ShiftNo == -1)
                                {
                                    if (inHolidayOnWeeklyOff == "WeeklyOff")
                                    {
                                        dblHolidayOT = dblWeekOffOT;
                                    }
                                }
                                GetOvertimeDetails(dtDInTime, dtDOutTime, gintCompanyId, dayofWorkingHrs, dblHolidayOT, inIsOTRoundOff, inShiftSettingsId, "WH", ShiftNo, dtCurrDate);
                                strHolOT = strNormalOT;
                                holOTMins = NormalOTmins;
                            }
                            else
                            {
                                strHolOT = "00:00";
                                holOTMins = 0;
                            }
                        }
                        else if ((ShiftNo == -1) || (incompleteWeeklyOff == 1))
                        {
                            if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                GetOvertimeDetails(dtDInTime, dtDOutTime, gintCompanyId, dayofWorkingHrs, dblWeekOffOT, inIsOTRoundOff, inShiftSettingsId, "WH", ShiftNo, dtCurrDate);
                                strDayOFFot = strNormalOT;
                                dayOfot = NormalOTmins;
                            }
                            else
                            {
                                strDayOFFot = "00:00";
                                dayOfot = 0;
                            }

                            ShiftNo = -1;
                            strAttendance = "Weekly Off";

                            strAttndCode2 = "Weekly Off";
                            strAttndCode = "Weekly Off";
                        }
                        else if (ShiftNo > 0)
                        {
                            strShftSeq = string.Empty;

                            // Half-day leave moves the expected start or end. First-session leave
                            // makes the day start at the second-half start; second-session leave
                            // makes it end at the first-half end. The half on leave gets the leave
                            // type name, or the category when it is not Leave, and TotalDays
                            // becomes 0.5.
                            if (dtLeaveTime.Rows.Count > 0)
                            {
                                if (strLeaveDay == "First Session")
                                {
                                    totalDays = 0.5;
                                    strLeaveCode = (strLeaveCategory == "Leave" ? strLeaveType : strLeaveCategory);
                                    strAttndCode = strLeaveCode;
                                    strShftSeq = dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"].ToString();
                                }
                                else if (strLeaveDay == "Second Session")
                                {
                                    totalDays = 0.5;
                                    strLeaveCode = (strLeaveCategory == "Leave" ? strLeaveType : strLeaveCategory);
                                    strAttndCode2 = strLeaveCode;
                                    strShftEndSeq = dtShftDetails.Rows[0]["Shift_FirstHalf_EndTime"].ToString();
                                }
                            }

                            // Without leave, a permission can move the expected start. Ending at
                            // the first-half end moves it to the second-half start; ending at
                            // break 2's start moves it to break 2's end; covering the shift start
                            // moves it to the permission end. Example: a 09:00 shift with
                            // permission 09:00–11:00 gets an expected start of 11:00, so an in
                            // punch at 11:05 is measured from 11:00.
                            if (strShftSeq == string.Empty)
                            {
                                if (dtPermissionEndtime.Rows.Count > 0)
                                {
                                    string strPermissionToTime = DateTime.Parse(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"])).ToShortTimeString();

                                    if (strPermissionToTime == DateTime.Parse(Convert.ToString(dtShftDetails.Rows[0]["Shift_FirstHalf_EndTime"])).ToShortTimeString())
                                    {
                                        strShftSeq = Convert.ToString(dtShftDetails.Rows[0]["Shift_SecondHalf_StartTime"]);
                                    }
                                    else if (strPermissionToTime == DateTime.Parse(strLunchFromTime).ToShortTimeString())
                                    {
                                        strShftSeq = strLunchToTime;
                                    }
                                    else if (shiftStartTime >= dtmPermissionFromDateTime && shiftStartTime <= dtmPermissionToDateTime)
                                    {
                                        strShftSeq = Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]);
                                    }
                                }
                            }

                            if (strShftSeq == string.Empty)
                            {
                                strShftSeq = strShfthrsMins;
                            }

                            // tsShiftStart is the expected start and ShiftStartTimeTotHrs the late
                            // threshold. Late minutes are measured from the expected start, not
                            // from the threshold. With start 09:00 and grace 00:10, an in punch at
                            // 09:08 is not late, while one at 09:25 is 25 minutes late.
                            TimeSpan tsShiftStart = DateTime.Parse(strShftSeq).TimeOfDay;
                            TimeSpan ShiftStartTimeTotHrs = tsShiftStart.Add(DateTime.Parse(strGraceInTime).TimeOfDay);
                            DateTime shiftSttm;
                            // ShiftStartTime is the expected start on the record's date. Late
                            // minutes and early-entry overtime are measured from it. shiftSttm,
                            // which includes grace, only decides whether the in punch counts as
                            // late.
                            DateTime ShiftStartTime = DateTime.Parse(strFromDate1 + " " + Convert.ToString(tsShiftStart));

                            // For package id 155 with first-session leave the late threshold is
                            // midnight. Any in punch after midnight then goes on to be measured
                            // from the expected start, which is the second-half start here.
                            if (strPackageID != null && strPackageID.Length > 0 && strPackageID[0] == "155")
                            {
                                if (strLeaveDay == "First Session")
                                    shiftSttm = DateTime.Parse(strFromDate1 + " 00:00");
                                else
                                    shiftSttm = DateTime.Parse(strFromDate1 + " " + Convert.ToString(ShiftStartTimeTotHrs));
                            }
                            else if (ShiftStartTimeTotHrs.Days > 0)
                            {
                                DateTime dtmNextDay = DateTime.Parse(strFromDate1);
                                dtmNextDay = dtmNextDay.AddDays(1);
                                dtmNextDay = dtmNextDay.AddHours(ShiftStartTimeTotHrs.Hours);
                                shiftSttm = dtmNextDay.AddMinutes(ShiftStartTimeTotHrs.Minutes);
                            }
                            else
                                shiftSttm = DateTime.Parse(strFromDate1 + " " + Convert.ToString(ShiftStartTimeTotHrs));

                            // On a night shift, a threshold whose culture text shows AM lies after
                            // midnight, so the threshold and the expected start both move to the
                            // next day. This happens, for example, when first-session leave moves
                            // the expected start to an AM second-half start.
                            if (Convert.ToString(shiftSttm).Contains("AM") && isNightShift)
                            {
                                shiftSttm = shiftSttm.AddDays(1);
                                ShiftStartTime = ShiftStartTime.AddDays(1);
                            }

                            if (autoFlag != "Y" && strLeaveDay != "Full Day")
                            {
                                // An in punch later than the threshold is late by its distance
                                // from the expected start. Holidays and full-day leave write zero
                                // instead.
                                if (dtDInTime > shiftSttm)
                                {
                                    TimeSpan tsLate = dtDInTime.Subtract(ShiftStartTime);
                                    intLateIn = tsLate.TotalMinutes;
                                    strLateIn = GetTotalHours(tsLate);
                                }
                            }
                            else
                            {
                                strLateIn = "00:00";
                                intLateIn = 0;
                            }

                            // Temporary closing times come from TA_Tbl_TemWeekday rows linked to
                            // the employee's level, excluding deleted rows. A night shift matches
                            // rows starting between the shift's start and end dates whose range
                            // also covers the start date. A 24-hour shift matches rows starting on
                            // the start date. Other shifts match rows whose range covers the start
                            // date.
                            DataTable dtHolidayClossingTime = new DataTable();
                            string strHolidayClossTime = string.Empty;
                            string strTemporaryHolidayClossTime = string.Empty;
                            try
                            {
                                string query = string.Empty;
                                if (isNightShift)
                                {
                                    query = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                    query += " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate between '" + shiftStartTime.ToString("yyyy-MM-dd") + "' and '" + shiftEndtime.ToString("yyyy-MM-dd") + "')";
                                    query += " AND T.IsDeleted = 0 AND TL.LevelId=" + long.Parse(levelId) + " AND '" + shiftStartTime.ToString("yyyy-MM-dd") + "' Between  T.TempWeekday_FromDate And T.TempWeekday_ToDate ";
                                }
                                else if (Is24HrsShift)
                                {
                                    query = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T ";
                                    query += " inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate = '" + shiftStartTime.ToString("yyyy-MM-dd") + "')";
                                    query += " AND T.IsDeleted = 0 AND TL.LevelId=" + long.Parse(levelId);
                                }
                                else
                                {
                                    query = "SELECT T.ClosingTime,T.ShiftId FROM TA_Tbl_TemWeekday T inner join Ta_Tbl_Temporary_WeeklyOff_Levels TL on T.TempWeekday_Id = TL.TempWeekday_Id WHERE (T.TempWeekday_FromDate <= '" + shiftStartTime.ToString("yyyy-MM-dd") +
                                            "' and T.TempWeekday_ToDate >= '" + shiftStartTime.ToString("yyyy-MM-dd") + "') AND T.IsDeleted = 0 AND TL.LevelId=" + long.Parse(levelId) + " ";
                                }
                                dtHolidayClossingTime = objDatafunction.ExeQuery(query, "TA_Tbl_TemWeekday");

                                if (dtHolidayClossingTime.Rows.Count > 0)
                                {
                                    for (int i = 0; i < dtHolidayClossingTime.Rows.Count; i++)
                                    {
                                        // ShiftId holds a comma-separated list. A row applies only
                                        // when it has a closing time and its list contains the
                                        // current shift id, for example 7 in 3,7,12.
                                        string strShiftID = Convert.ToString(dtHolidayClossingTime.Rows[i]["ShiftId"]);
                                        string[] temWeekayShiftDetails = strShiftID.Split(',');

                                        bool isCurrShiftId = false;
                                        for (int k = 0; k < temWeekayShiftDetails.Length; k++)
                                        {
                                            if (dtHolidayClossingTime.Rows[i]["ClosingTime"] != DBNull.Value && dtHolidayClossingTime.Rows[i]["ClosingTime"].ToString() != string.Empty)
                                            {
                                                if (Convert.ToString(temWeekayShiftDetails[k]) == Convert.ToString(ShiftNo))
                                                {
                                                    isCurrShiftId = true;
                                                    break;
                                                }
                                            }
                                        }

                                        if (isCurrShiftId)
                                        {
                                            DateTime shiftHDate = DateTime.Parse(strFromDate1 + " " + strFirstHalfEndTime);

                                            if (dtHolidayClossingTime.Rows[i]["ClosingTime"] != DBNull.Value && dtHolidayClossingTime.Rows[i]["ClosingTime"].ToString() != string.Empty)
                                            {
                                                // A matching closing time clears strShftEndSeq, so
                                                // the expected end is rebuilt from the closing time
                                                // even when second-session leave had set it.
                                                strShftEndSeq = string.Empty;
                                                DateTime closingTime = DateTime.Parse(dtHolidayClossingTime.Rows[i]["ClosingTime"].ToString());
                                                strHolidayClossTime = closingTime.ToShortTimeString();

                                                // The closing time is placed on a full date. It goes
                                                // on the next day for an AM closing on a night shift
                                                // and for any 24-hour shift, otherwise on the
                                                // record's date. strTemporaryHolidayClossTime keeps
                                                // that full value, while strHolidayClossTime keeps
                                                // only the short time.
                                                if (isNightShift && strHolidayClossTime.Contains("AM"))
                                                {
                                                    strTemporaryHolidayClossTime = strFromDate1 + " " + strHolidayClossTime;
                                                    DateTime dateNow = DateTime.Parse(strTemporaryHolidayClossTime);
                                                    dateNow = dateNow.AddDays(1);
                                                    strTemporaryHolidayClossTime = dateNow.ToString();
                                                }
                                                else if (Is24HrsShift)
                                                {
                                                    strTemporaryHolidayClossTime = strFromDate1 + " " + strHolidayClossTime;
                                                    DateTime dateNow = DateTime.Parse(strTemporaryHolidayClossTime);
                                                    dateNow = dateNow.AddDays(1);
                                                    strTemporaryHolidayClossTime = dateNow.ToString();
                                                }
                                                else
                                                    strTemporaryHolidayClossTime = strFromDate1 + " " + strHolidayClossTime;

                                                // A closing time outside the shift window is dropped
                                                // from strHolidayClossTime, so the shift end stays
                                                // as configured. strTemporaryHolidayClossTime keeps
                                                // its value, though, so the early-out adjustment
                                                // below moves that end in its closing branch.
                                                if (!(shiftStartTime <= DateTime.Parse(strTemporaryHolidayClossTime) && shiftEndtime >= DateTime.Parse(strTemporaryHolidayClossTime)))
                                                {
                                                    strHolidayClossTime = string.Empty;
                                                }

                                                if (strFirstHalfEndTime.Contains("AM"))
                                                {
                                                    shiftHDate = shiftHDate.AddDays(1);
                                                }
                                            }

                                            // A closing time at or before the first-half end marks
                                            // the second half Present, whatever the out punch was.
                                            if ((DateTime.Parse(dtHolidayClossingTime.Rows[i]["ClosingTime"].ToString()) <= DateTime.Parse(strFirstHalfEndTime)) || DateTime.Parse(strTemporaryHolidayClossTime) <= shiftHDate)
                                            {
                                                strAttndCode2 = "Present";
                                            }
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Unlike most catches here, only the exception message is logged.
                                // The record is left without its UPDATE.
                                WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(TemporaryWeekDay); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.Message);
                                return;
                            }

                            // A closing time shrinks the expected hours. Closing on or before the
                            // first-half end leaves the first-half hours minus the gap to that
                            // end: a 04:00 first half ending 13:00 with closing at 12:00 gives
                            // 03:00. Closing during break 1 takes the span from expected start to
                            // break start off the total. Otherwise the gap from shift end to
                            // closing comes off: 08:00 with end 18:00 and closing 16:00 gives
                            // 06:00.
                            if (strShftEndSeq == string.Empty)
                            {
                                if (strHolidayClossTime != string.Empty)
                                {
                                    strShftEndSeq = strHolidayClossTime;

                                    if (DateTime.Parse(strTemporaryHolidayClossTime) <= DateTime.Parse(strFromDate1 + " " + strFirstHalfEndTime))
                                    {
                                        DateTime firstHalfHrs = Convert.ToDateTime(dtShftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                        // tsDiff.ToString() gives text like 01:00:00, which
                                        // Convert.ToDateTime reads as that time on the current
                                        // date. That matches the date of the other values read the
                                        // same way, so the subtraction yields a plain time span.
                                        TimeSpan tsDiff = Convert.ToDateTime(strFirstHalfEndTime).Subtract(Convert.ToDateTime(strShftEndSeq));
                                        TimeSpan tsTotal = firstHalfHrs.Subtract(Convert.ToDateTime(tsDiff.ToString()));
                                        dtTotalDuration = Convert.ToDateTime(tsTotal.ToString());
                                        strTotDuration = GetTotalHours(tsTotal);
                                    }
                                    else if (DateTime.Parse(strTemporaryHolidayClossTime) >= DateTime.Parse(strFromDate1 + " " + strBreakFromTime) && DateTime.Parse(strTemporaryHolidayClossTime) <= DateTime.Parse(strFromDate1 + " " + strBreakToTime))
                                    {
                                        TimeSpan tsDiff = Convert.ToDateTime(strBreakFromTime).Subtract(Convert.ToDateTime(strShftSeq));
                                        TimeSpan tsTotal = dtTotalDuration.Subtract(Convert.ToDateTime(tsDiff.ToString()));
                                        strTotDuration = GetTotalHours(tsTotal);
                                        dtTotalDuration = Convert.ToDateTime(tsTotal.ToString());
                                    }
                                    else
                                    {
                                        TimeSpan tsDiff = Convert.ToDateTime(shifttime).Subtract(Convert.ToDateTime(strShftEndSeq));
                                        TimeSpan tsTotal = dtTotalDuration.Subtract(Convert.ToDateTime(tsDiff.ToString()));
                                        strTotDuration = GetTotalHours(tsTotal);
                                        dtTotalDuration = dtTotalDuration - Convert.ToDateTime(shifttime).Subtract(Convert.ToDateTime(strShftEndSeq));
                                    }
                                    isTotDurationChanged = true;
                                }
                                else
                                {
                                    // Without a closing time, the expected end is the permission
                                    // start when a permission covers the shift end, otherwise the
                                    // configured shift end.
                                    if (dtPermissionEndtime.Rows.Count > 0 && shiftEndtime >= dtmPermissionFromDateTime && shiftEndtime <= dtmPermissionToDateTime)
                                    {
                                        strShftEndSeq = dtPermissionEndtime.Rows[0]["Permission_FromTime"].ToString();
                                    }
                                    else
                                    {
                                        strShftEndSeq = strShftDur;
                                    }
                                }
                            }

                            // shiftEndDateTime is the expected end on the record's date, taken
                            // from the closing time when one still applies. Night and 24-hour
                            // shifts move it to the next day below.
                            TimeSpan shiftEndTimeOfDay = DateTime.Parse(strShftEndSeq).TimeOfDay;
                            DateTime firstHalfEnd = DateTime.Parse(strFromDate1 + " " + shftStrtDateTime.TimeOfDay.ToString());
                            DateTime shiftEndDateTime;
                            if (strHolidayClossTime != string.Empty)
                                shiftEndDateTime = DateTime.Parse(strFromDate1 + " " + strHolidayClossTime);
                            else
                                shiftEndDateTime = DateTime.Parse(strFromDate1 + " " + shiftEndTimeOfDay.ToString());

                            if (ShiftStartTime.ToString().Substring(ShiftStartTime.ToString().Length - 2, 2) == "PM" && firstHalfEnd.ToString().Substring(firstHalfEnd.ToString().Length - 2, 2) == "AM")
                            {
                                firstHalfEnd = firstHalfEnd.AddDays(1);
                            }

                            DateTime secondHalfStart = DateTime.Parse(strFromDate1 + " " + shftEndTime.TimeOfDay.ToString());
                            if (ShiftStartTime.ToString().Substring(ShiftStartTime.ToString().Length - 2, 2) == "PM" && shftEndTime.ToString().Substring(shftEndTime.ToString().Length - 2, 2) == "AM")
                            {
                                secondHalfStart = secondHalfStart.AddDays(1);
                            }

                            if (dtShftDetails.Rows[0]["Shift_GraceOutTime"] != DBNull.Value && dtShftDetails.Rows[0]["Shift_GraceOutTime"].ToString() != string.Empty)
                            {
                                strGraceOutTime = dtShftDetails.Rows[0]["Shift_GraceOutTime"].ToString();
                            }

                            // The early-out limit is the expected end minus the grace-out time.
                            // With end 18:00 and grace 00:15 the limit is 17:45. An out at 17:50
                            // is not early, while an out at 17:30 is early by 30 minutes, counted
                            // from 18:00.
                            DateTime earlyOutLimit = shiftEndDateTime.Subtract(DateTime.Parse(strFromDate1 + " " + strGraceOutTime).TimeOfDay);

                            // Night and 24-hour shifts without a closing time move both the end
                            // and the limit to the next day, unless the second half is coded CL.
                            if ((isNightShift || Is24HrsShift) && strTemporaryHolidayClossTime == string.Empty && strAttndCode2 != "CL")
                            {
                                earlyOutLimit = earlyOutLimit.AddDays(1);
                                shiftEndDateTime = shiftEndDateTime.AddDays(1);
                            }
                            else
                            {
                                // With an AM closing time inside a night or 24-hour shift,
                                // closingOnShiftEndDate compares the closing date with the shift
                                // end's date. When they differ, only the limit moves a day.
                                // Otherwise both move when the short closing time is empty or AM
                                // and the second half is not CL.
                                bool closingOnShiftEndDate = true;
                                if ((isNightShift || Is24HrsShift) && strTemporaryHolidayClossTime != string.Empty && strTemporaryHolidayClossTime.Contains("AM") && shiftStartTime <= DateTime.Parse(strTemporaryHolidayClossTime) && shiftEndtime >= DateTime.Parse(strTemporaryHolidayClossTime))
                                {
                                    closingOnShiftEndDate = DateTime.Parse(shiftEndtime.ToString("yyyy-MM-dd")) == DateTime.Parse(DateTime.Parse(strTemporaryHolidayClossTime).ToString("yyyy-MM-dd"));
                                }

                                if (!closingOnShiftEndDate)
                                {
                                    earlyOutLimit = earlyOutLimit.AddDays(1);
                                }
                                else if ((isNightShift || Is24HrsShift) && (strHolidayClossTime == string.Empty || strHolidayClossTime.Contains("AM")) && strAttndCode2 != "CL")
                                {
                                    earlyOutLimit = earlyOutLimit.AddDays(1);
                                    shiftEndDateTime = shiftEndDateTime.AddDays(1);
                                }
                            }

                            // Early-out minutes run from the expected end, not from the limit.
                            // Holidays and full-day leave write zero.
                            if (autoFlag != "Y" && strLeaveDay != "Full Day")
                            {
                                if (dtDOutTime < earlyOutLimit)
                                {
                                    TimeSpan tsEarlyOut = shiftEndDateTime.Subtract(dtDOutTime);
                                    intEarlyOut = tsEarlyOut.TotalMinutes;
                                    strEarlyout = GetTotalHours(tsEarlyOut);
                                }
                                else
                                {
                                    strEarlyout = "00:00";
                                    intEarlyOut = 0;
                                }
                            }
                            else
                            {
                                strEarlyout = "00:00";
                                intEarlyOut = 0;
                            }

                            // For half-day leave, the expected hours are replaced by the worked
                            // half's hours. Without leave, a permission reduces them by
                            // No_Of_Hours, or by the To minus From span when that is blank: 08:30
                            // less 01:00 gives 07:30.
                            if (dtLeaveTime.Rows.Count > 0)
                            {
                                if (strLeaveDay == "Second Session")
                                {
                                    dtTotalDuration = Convert.ToDateTime(dtShftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                    strTotDuration = Convert.ToString(dtShftDetails.Rows[0]["Shift_FirstHalfWorkingHours"]);
                                }
                                else if (strLeaveDay == "First Session")
                                {
                                    dtTotalDuration = Convert.ToDateTime(dtShftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                    strTotDuration = Convert.ToString(dtShftDetails.Rows[0]["Shift_SecondHalfWorkingHours"]);
                                }
                            }
                            else if (dtPermissionEndtime.Rows.Count > 0)
                            {
                                if (dtPermissionEndtime.Rows[0]["No_Of_Hours"] != DBNull.Value && Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"]) != string.Empty)
                                {
                                    DateTime updatePerHrsD = Convert.ToDateTime(Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"]));
                                    TimeSpan ts = dtTotalDuration.Subtract(updatePerHrsD);
                                    dtTotalDuration = Convert.ToDateTime(ts.ToString());
                                    strTotDuration = GetTotalHours(ts);
                                }
                                else
                                {
                                    // Without No_Of_Hours the permission span, To minus From, is
                                    // used. Worked minutes already stop at a permission that
                                    // covers the shift end.
                                    DateTime PermissionToTime = Convert.ToDateTime(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                    DateTime PermissionFromTime = Convert.ToDateTime(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));

                                    TimeSpan updatePerHrsD = PermissionToTime.Subtract(PermissionFromTime);
                                    TimeSpan ts = dtTotalDuration.Subtract(Convert.ToDateTime(updatePerHrsD.ToString()));
                                    dtTotalDuration = Convert.ToDateTime(ts.ToString());
                                    strTotDuration = GetTotalHours(ts);
                                }
                            }

                            // Overtime settings come from the level in force on the record's date.
                            // For employees eligible for overtime or comp-off, each side whose
                            // AfterShiftTime or BeforeShiftTime flag is not True has its span
                            // measured here. That is the time after the expected end, and the time
                            // before the expected start by time of day. These spans are later
                            // taken out of the overtime when only the other side counts.
                            if (autoFlag != "Y")
                            {
                                int intLevelId = Convert.ToInt32(GetLevelId(inEmployee_Code_Id, dtCurrDate.ToString("yyyy-MM-dd")));

                                try
                                {
                                    dtTime = OverTimeStatus(intLevelId);
                                    if (dtTime.Rows.Count > 0)
                                    {
                                        if (inOT_Eligible == "True" || InCompoffEligible == "True")
                                        {
                                            if (Convert.ToString(dtTime.Rows[0]["AfterShiftTime"]) != "True")
                                            {
                                                if (dtDOutTime > shiftEndDateTime)
                                                {
                                                    tsLateExitOT = dtDOutTime.Subtract(shiftEndDateTime);
                                                }
                                            }

                                            if (Convert.ToString(dtTime.Rows[0]["BeforeShiftTime"]) != "True")
                                            {
                                                if (dtDInTime < DateTime.Parse(strFromDate1 + " " + Convert.ToString(tsShiftStart)))
                                                {
                                                    tsEarlyEntryOT = ShiftStartTime.TimeOfDay.Subtract(dtDInTime.TimeOfDay);
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(ShiftSettings); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.Message);
                                    // A failure reading the overtime settings stops the record
                                    // before anything is written.
                                    return;
                                }

                                // intExtraMins starts as the minutes past the expected end. The
                                // defined-hours overtime rules may later replace it with worked
                                // minus expected time.
                                if (dtDOutTime > shiftEndDateTime)
                                {
                                    TimeSpan tsLateExit = dtDOutTime.Subtract(shiftEndDateTime);
                                    intExtraMins = tsLateExit.TotalMinutes;
                                    strHrsExtra = GetTotalHours(tsLateExit);
                                }

                                // Minimum and maximum overtime limits are read only when normal
                                // overtime can apply. A 00:00 setting leaves that limit at zero.
                                if ((inOT_Eligible == "True" || InCompoffEligible == "True") && strWrkOt != 0)
                                {
                                    if (strMinOt != "00:00")
                                    {
                                        minOTTime = DateTime.Parse(strMinOt).TimeOfDay;
                                    }

                                    if (strMaxOt != "00:00")
                                    {
                                        maxOTTime = DateTime.Parse(strMaxOt).TimeOfDay;
                                    }
                                }
                            }
                            else
                            {
                                strHrsExtra = "00:00";
                                dblExtraMins = 0;
                                intExtraMins = 0;
                                strNormOT = "00:00";
                                nrmlot = 0;
                            }
                        }

                        double totWorkHrs = 0;
                        // HrsLess is the shortfall below the expected hours. Expected 08:00 is 480
                        // minutes; with 450 worked, 30 minutes are short. Weekly offs and holidays
                        // have no shortfall.
                        if (ShiftNo != -1 && autoFlag != "Y")
                        {
                            double totMin = dtTotalDuration.Hour * 60 + dtTotalDuration.Minute;
                            if (totMin > dayofWorkingHrs)
                            {
                                totWorkHrs = totMin - dayofWorkingHrs;
                                strHrsless = TimeFormat(totWorkHrs);
                            }
                        }

                        // Worked minutes can carry a fraction. The remainder is rounded to the
                        // nearest minute, and a result of 60 is carried into the hours. 539.6
                        // minutes gives 8 hours and 59.6, which rounds to 60 and becomes 09:00,
                        // while 509.7 becomes 08:30.
                        double hr2 = Math.Floor(dayofWorkingHrs / 60);
                        double minutes2 = dayofWorkingHrs % 60;

                        int hr3 = Convert.ToInt32(hr2);
                        int mn2 = Convert.ToInt32(minutes2);

                        if (Convert.ToInt32(minutes2) >= 60)
                        {
                            mn2 = Convert.ToInt32(minutes2) % 60;
                            hr3 = hr3 + Convert.ToInt32(minutes2) / 60;
                        }

                        // dayofWorkingHrs2 is the HH:mm text written to HrsWork.
                        dayofWorkingHrs2 = hr3.ToString("00") + ":" + mn2.ToString("00");

                        // The text is parsed back so that dayofWorkingHrs3 matches the rounded
                        // HH:mm exactly. At 1440 worked minutes or more the hour part is 24 or
                        // above, which TimeSpan accepts.
                        int hr4 = int.Parse(dayofWorkingHrs2.Split(':')[0]);
                        int mn3 = int.Parse(dayofWorkingHrs2.Split(':')[1]);

                        TimeSpan dayofWorkingHrs3 = new TimeSpan(hr4, mn3, 0);

                        TimeSpan tsActualWorked = new TimeSpan();
                        TimeSpan tsShiftDuration = new TimeSpan();
                        TimeSpan tsExtraHrs = new TimeSpan();

                        // Overtime is decided three ways. Eligible employees on a shift day with a
                        // non-zero rate get the settings-driven rules. Ineligible or zero-rate
                        // records only record extra time, and holidays record all worked time as
                        // extra. The eligible shift-day branch reads dtTime.Rows[0]: an empty
                        // overtime settings table throws there, and the outer catch records it.
                        if (autoFlag != "Y")
                        {
                            if ((inOT_Eligible == "True" || InCompoffEligible == "True") && strWrkOt != 0)
                            {
                                if (ShiftNo != -1)
                                {
                                    TimeSpan tsOTHrs = new TimeSpan();
                                    TimeSpan tsOTOverShift = new TimeSpan();

                                    // With DefinedWorkhrs True, overtime counts only time worked
                                    // beyond the expected hours. If worked time does not exceed
                                    // them, normal and special overtime are zeroed.
                                    if (Convert.ToString(dtTime.Rows[0]["DefinedWorkhrs"]) == "True")
                                    {
                                        if (dayofWorkingHrs3.TotalMinutes <= dtTotalDuration.TimeOfDay.TotalMinutes)
                                        {
                                            strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                            nrmlot = Spec_OTmins1 = Spec_OTmins2 = 0;
                                        }
                                        else
                                        {
                                            tsActualWorked = dayofWorkingHrs3;
                                            tsShiftDuration = dtTotalDuration.TimeOfDay;
                                            otEligibleFlag = "N";

                                            if (tsActualWorked > tsShiftDuration)
                                            {
                                                tsExtraHrs = tsActualWorked - tsShiftDuration;
                                                strHrsExtra = GetTotalHours(tsExtraHrs);
                                                intExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                                                dblExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                                            }

                                            // The overtime base is the whole worked time.
                                            // Early-entry time comes off when only after-shift
                                            // overtime counts, and late-exit time when only
                                            // before-shift overtime counts. The expected hours are
                                            // then subtracted: worked 09:30 against expected
                                            // 08:00, with both sides allowed, gives an excess of
                                            // 01:30.
                                            if (Convert.ToString(dtTime.Rows[0]["AfterShiftTime"]) == "True" || Convert.ToString(dtTime.Rows[0]["BeforeShiftTime"]) == "True")
                                            {
                                                tsOTHrs = dayofWorkingHrs3;
                                                if (Convert.ToString(dtTime.Rows[0]["AfterShiftTime"]) == "True" && Convert.ToString(dtTime.Rows[0]["BeforeShiftTime"]) == "False")
                                                    tsOTHrs = tsOTHrs.Subtract(tsEarlyEntryOT);
                                                else if (Convert.ToString(dtTime.Rows[0]["AfterShiftTime"]) == "False" && Convert.ToString(dtTime.Rows[0]["BeforeShiftTime"]) == "True")
                                                    tsOTHrs = tsOTHrs.Subtract(tsLateExitOT);

                                                tsOTOverShift = dtTotalDuration.TimeOfDay;
                                                tsOTOverShift = tsOTHrs - tsOTOverShift;

                                                // With Shift_MaxTimeOT unset, maxOTTime stays zero
                                                // and the excess is not capped. Example: with min
                                                // 00:30 and max 03:00, an excess of 02:00 gives 120
                                                // minutes. An excess of 04:00 gives 180, or 240 when
                                                // the employee is both OT and comp-off eligible.
                                                if (tsOTOverShift < minOTTime)
                                                {
                                                    otMins = 0;
                                                    otEligibleFlag = "N";
                                                }
                                                else if (tsOTOverShift >= minOTTime && tsOTOverShift <= maxOTTime)
                                                {
                                                    otMins = tsOTOverShift.TotalMinutes;
                                                    otEligibleFlag = "Y";
                                                }
                                                else if (tsOTOverShift >= maxOTTime)
                                                {
                                                    if ((inOT_Eligible == "True" && InCompoffEligible == "True") || maxOTTime == TimeSpan.Zero)
                                                        otMins = tsOTOverShift.TotalMinutes;
                                                    else
                                                        otMins = maxOTTime.TotalMinutes;
                                                    otEligibleFlag = "Y";
                                                }

                                                // Accepted minutes go through GetOvertimeDetails at
                                                // the working-day rate. otMins and nrmlot take back
                                                // whatever NormalOTmins holds afterwards.
                                                if (otEligibleFlag == "Y")
                                                {
                                                    GetOvertimeDetails(dtDInTime, dtDOutTime, gintCompanyId, otMins, strWrkOt, inIsOTRoundOff, inShiftSettingsId, "", ShiftNo, dtCurrDate);
                                                    strNormOT = strNormalOT;
                                                    nrmlot = otMins = NormalOTmins;
                                                }
                                                else
                                                {
                                                    strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                                    nrmlot = Spec_OTmins1 = Spec_OTmins2 = 0;
                                                }
                                            }
                                            else
                                            {
                                                strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                                nrmlot = Spec_OTmins1 = Spec_OTmins2 = 0;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Without defined work hours, the time past the shift end
                                        // is the overtime, when after-shift overtime is allowed.
                                        if (Convert.ToString(dtTime.Rows[0]["AfterShiftTime"]) == "True")
                                        {
                                            GetOvertimeDetails(dtDInTime, dtDOutTime, gintCompanyId, intExtraMins, strWrkOt, inIsOTRoundOff, inShiftSettingsId, "", ShiftNo, dtCurrDate);
                                            strNormOT = strNormalOT;
                                            nrmlot = NormalOTmins;
                                        }
                                        // Extra time is reported from the minutes past the
                                        // expected end, whether or not after-shift overtime
                                        // applies.
                                        strHrsExtra = ConvertMinutesToHoursMins(intExtraMins);
                                        dblExtraMins = intExtraMins;
                                    }
                                }
                            }
                            else
                            {
                                // Without eligibility or a rate, no normal overtime is written and
                                // extra time is worked minus expected hours. For a weekly off the
                                // expected span is zero, so all worked time counts as extra.
                                strNormOT = "00:00";
                                nrmlot = 0;
                                if (ShiftNo != -1)
                                {
                                    tsActualWorked = dayofWorkingHrs3;
                                    tsShiftDuration = dtTotalDuration.TimeOfDay;
                                    otEligibleFlag = "N";
                                    if (tsActualWorked > tsShiftDuration)
                                    {
                                        tsExtraHrs = tsActualWorked - tsShiftDuration;
                                        strHrsExtra = GetTotalHours(tsExtraHrs);
                                        intExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                                        dblExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                                    }
                                }
                                else
                                {
                                    tsActualWorked = dayofWorkingHrs3;
                                    tsExtraHrs = tsActualWorked - tsShiftDuration;
                                    strHrsExtra = GetTotalHours(tsExtraHrs);
                                    intExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                                    dblExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                                }
                            }
                        }
                        else
                        {
                            // On a holiday, all net worked time is reported as extra time.
                            tsActualWorked = dayofWorkingHrs3;
                            tsExtraHrs = tsActualWorked;
                            strHrsExtra = GetTotalHours(tsExtraHrs);
                            intExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                            dblExtraMins = Convert.ToDouble(tsExtraHrs.TotalMinutes);
                        }

                        double totalOTMins = 0;
                        // At most one of the three parts is non-zero, because the holiday,
                        // weekly-off and normal overtime branches exclude each other. The sum is
                        // rounded to whole minutes for OtMins.
                        totalOTMins = Math.Round(holOTMins + dayOfot + nrmlot, 0);

                        // A record in status BL has its bonus leave reset whenever both punches
                        // exist.
                        if (inStatus == "BL")
                        {
                            ResetBonusLeave(inEmployee_Code_Id, dtCurrDate);
                        }

                        try
                        {
                            string strQuery = string.Empty;
                            string strOTQuery = string.Empty;
                            string breakHH = "00";
                            string breakMM = "00";
                            string lunchHH = "00";
                            string lunchMM = "00";

                            // Break and lunch minutes become HH and MM text; 75 minutes gives 01
                            // and 15. The padded hour uses Math.Floor, so 90 minutes gives 01:30,
                            // although Convert.ToInt32 of 1.5 would give 2.
                            if (dblTotalBreakMins >= 60)
                            {
                                breakHH = Convert.ToInt32(dblTotalBreakMins / 60).ToString().Length > 1 ? Convert.ToInt32(dblTotalBreakMins / 60).ToString() : "0" + Convert.ToString(Math.Floor(dblTotalBreakMins / 60));
                                breakMM = Convert.ToInt32(dblTotalBreakMins % 60).ToString().Length > 1 ? Convert.ToInt32(dblTotalBreakMins % 60).ToString() : "0" + Convert.ToString(dblTotalBreakMins % 60);
                            }
                            else
                            {
                                breakHH = "00";
                                breakMM = Convert.ToInt32(dblTotalBreakMins % 60).ToString().Length > 1 ? Convert.ToInt32(dblTotalBreakMins % 60).ToString() : "0" + Convert.ToString(dblTotalBreakMins % 60);
                            }

                            if (dblLunchMins >= 60)
                            {
                                lunchHH = Convert.ToInt32(dblLunchMins / 60).ToString().Length > 1 ? Convert.ToInt32(dblLunchMins / 60).ToString() : "0" + Convert.ToString(Math.Floor(dblLunchMins / 60));
                                lunchMM = Convert.ToInt32(dblLunchMins % 60).ToString().Length > 1 ? Convert.ToInt32(dblLunchMins % 60).ToString() : "0" + Convert.ToString(dblLunchMins % 60);
                            }
                            else
                            {
                                lunchHH = "00";
                                lunchMM = Convert.ToInt32(dblLunchMins % 60).ToString().Length > 1 ? Convert.ToInt32(dblLunchMins % 60).ToString() : "0" + Convert.ToString(dblLunchMins % 60);
                            }

                            TimeSpan tsEarlyIn = new TimeSpan();
                            TimeSpan tsLateOut = new TimeSpan();

                            // Early-in compares the configured shift start with the in punch by
                            // time of day: a 09:00 start and an 08:40 punch give 20 minutes. It
                            // uses the configured start even when leave or permission moved the
                            // expected start.
                            if (strPunchInTime != "" && ShiftNo != -1 && autoFlag != "Y" && strLeaveDay != "Full Day")
                            {
                                if (DateTime.Parse(strShfthrsMins) > DateTime.Parse(strPunchInTime))
                                {
                                    tsEarlyIn = DateTime.Parse(strShfthrsMins).Subtract(DateTime.Parse(strPunchInTime));
                                    intEarlyIn = tsEarlyIn.TotalMinutes;
                                    strEarlyIn = GetTotalHours(tsEarlyIn);
                                }
                            }

                            // Late-out compares the adjusted expected end with the out punch, by
                            // time of day only.
                            if (strPunchOutTime != "" && ShiftNo != -1 && autoFlag != "Y" && strLeaveDay != "Full Day")
                            {
                                if (DateTime.Parse(strShftEndSeq) < DateTime.Parse(strPunchOutTime))
                                {
                                    tsLateOut = DateTime.Parse(strPunchOutTime).Subtract(DateTime.Parse(strShftEndSeq));
                                    intLateOut = tsLateOut.TotalMinutes;
                                    strLateOut = GetTotalHours(tsLateOut);
                                }
                            }

                            // A straight shift with a punch is marked Present on both halves here,
                            // replacing the span test above.
                            if (isstraightShift && (strPunchInTime != "" || strPunchOutTime != ""))
                            {
                                if (autoFlag != "Y" && ShiftNo != -1)
                                {
                                    strAttndCode = "Present";
                                    strAttndCode2 = "Present";
                                }
                            }

                            // Normal and special overtime are cleared whenever worked time does
                            // not exceed the expected hours. totalOTMins was summed above and
                            // keeps its value.
                            if (dayofWorkingHrs3.TotalMinutes <= dtTotalDuration.TimeOfDay.TotalMinutes)
                            {
                                strNormOT = strspecialOT1 = strspecialOT2 = "00:00";
                                nrmlot = Spec_OTmins1 = Spec_OTmins2 = 0;
                            }

                            // The UPDATE is built as one statement string and sent as the single
                            // parameter of Proc_Ta_UpdateProcessedDataForService. Attendance codes
                            // and the leave code have single quotes doubled. Attendance is written
                            // as Present on this path and HrsOT as 00:00. Negative minute values
                            // are written as 0.
                            strQuery = "UPDATE TA_Tbl_ProcessedData SET InTime =N'" + strPunchInTime + "',OutTime =N'" + strPunchOutTime + "',Shift_Id = " + ShiftNo +
                                       ",LateIn =N'" + strLateIn + "',LateInMins = " + (intLateIn > 0 ? intLateIn : 0) +
                                       ",EarlyOut =N'" + strEarlyout + "',EarlyOutMins = " + (intEarlyOut > 0 ? intEarlyOut : 0) +
                                       ",HrsOT =N'" + strHrsOT + "', NormOT =N'" + strNormOT + "',Status = NULL,";

                            if (dayofWorkingHrs > 0)
                                strQuery += "HrsWork =N'" + dayofWorkingHrs2 + "',";
                            else
                                strQuery += "HrsWork =N'00:00',";

                            strQuery += "OffOT =N'" + strDayOFFot + "', HolOT =N'" + strHolOT + "', Attendance =N'Present',";
                            strQuery += "FNAttendanceCode=N'" + strAttndCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + strAttndCode2.Replace("'", "''") + "',";
                            strQuery += "BreakHrs =N'" + breakHH + ":" + breakMM + "',";
                            strQuery += "LunchHrs =N'" + lunchHH + ":" + lunchMM + "',";
                            strQuery += "HoursWorkInMins=N'" + (dayofWorkingHrs > 0 ? dayofWorkingHrs : 0) + "',";
                            strQuery += "BreakHrsInMins=N'" + (dblTotalBreakMins > 0 ? dblTotalBreakMins : 0) + "',";
                            strQuery += "LunchHrsInMins=N'" + (dblLunchMins > 0 ? dblLunchMins : 0) + "',";
                            strQuery += "YearSettingId=N'" + YearsettingsID + "',";
                            strQuery += " Indate=N'" + strInDate + "' , Outdate=N'" + strOutDate + "',";
                            strQuery += " Inpunch=N'" + strInpunchType + "' , Outpunch=N'" + strOutpunchType + "',";

                            // Special overtime goes into one column group chosen by day type:
                            // holiday, weekly off or working day. The other two groups are written
                            // as zero.
                            if (intCheckHoliday != 0)
                            {
                                strQuery += " SPEC_HOLOT1=N'" + strspecialOT1 + "',";
                                strQuery += " SPEC_HOLOTMins1=N'" + (Spec_OTmins1 > 0 ? Convert.ToInt64(Spec_OTmins1) : 0) + "',";
                                strQuery += " SPEC_HOLOT2=N'" + strspecialOT2 + "',";
                                strQuery += " SPEC_HOLOTMins2=N'" + (Spec_OTmins2 > 0 ? Convert.ToInt64(Spec_OTmins2) : 0) + "',";
                                strQuery += " SPEC_OffOT1=N'00:00',";
                                strQuery += " SPEC_OffOTMins1=0,";
                                strQuery += " SPEC_OffOT2=N'00:00',";
                                strQuery += " SPEC_OffOTMins2=0,";
                                strQuery += " SPEC_NormOT1=N'00:00',";
                                strQuery += " SPEC_NormOTMins1=0,";
                                strQuery += " SPEC_NormOT2=N'00:00',";
                                strQuery += " SPEC_NormOTMins2=0,";
                            }
                            else if ((ShiftNo == -1) || (incompleteWeeklyOff == 1))
                            {
                                strQuery += " SPEC_OffOT1=N'" + strspecialOT1 + "',";
                                strQuery += " SPEC_OffOTMins1=N'" + (Spec_OTmins1 > 0 ? Convert.ToInt64(Spec_OTmins1) : 0) + "',";
                                strQuery += " SPEC_OffOT2=N'" + strspecialOT2 + "',";
                                strQuery += " SPEC_OffOTMins2=N'" + (Spec_OTmins2 > 0 ? Convert.ToInt64(Spec_OTmins2) : 0) + "',";
                                strQuery += " SPEC_HOLOT1=N'00:00',";
                                strQuery += " SPEC_HOLOTMins1=0,";
                                strQuery += " SPEC_HOLOT2=N'00:00',";
                                strQuery += " SPEC_HOLOTMins2=0,";
                                strQuery += " SPEC_NormOT1=N'00:00',";
                                strQuery += " SPEC_NormOTMins1=0,";
                                strQuery += " SPEC_NormOT2=N'00:00',";
                                strQuery += " SPEC_NormOTMins2=0,";
                            }
                            else
                            {
                                strQuery += " SPEC_NormOT1=N'" + strspecialOT1 + "',";
                                strQuery += " SPEC_NormOTMins1=N'" + (Spec_OTmins1 > 0 ? Convert.ToInt64(Spec_OTmins1) : 0) + "',";
                                strQuery += " SPEC_NormOT2=N'" + strspecialOT2 + "',";
                                strQuery += " SPEC_NormOTMins2=N'" + (Spec_OTmins2 > 0 ? Convert.ToInt64(Spec_OTmins2) : 0) + "',";
                                strQuery += " SPEC_OffOT1=N'00:00',";
                                strQuery += " SPEC_OffOTMins1=0,";
                                strQuery += " SPEC_OffOT2=N'00:00',";
                                strQuery += " SPEC_OffOTMins2=0,";
                                strQuery += " SPEC_HOLOT1=N'00:00',";
                                strQuery += " SPEC_HOLOTMins1=0,";
                                strQuery += " SPEC_HOLOT2=N'00:00',";
                                strQuery += " SPEC_HOLOTMins2=0,";
                            }

                            // PermissionHrsInMins is derived from the To minus From span, while
                            // PermissionHrs stores No_Of_Hours as read.
                            if (dtPermissionEndtime.Rows.Count > 0)
                            {
                                DateTime PermissionToTime = Convert.ToDateTime(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_ToTime"]));
                                DateTime PermissionFromTime = Convert.ToDateTime(Convert.ToString(dtPermissionEndtime.Rows[0]["Permission_FromTime"]));
                                TimeSpan permissionHrs = PermissionToTime.Subtract(PermissionFromTime);
                                strQuery += "PermissionHrsInMins=N'" + ConvertHoursMinsToMinutes(permissionHrs.ToString()) + "',";
                                strQuery += "PermissionHrs =N'" + Convert.ToString(dtPermissionEndtime.Rows[0]["No_Of_Hours"]) + "',";
                            }
                            else
                            {
                                strQuery += "PermissionHrsInMins= 0,";
                                strQuery += "PermissionHrs =N'00:00',";
                            }

                            // For a real shift the shift times are written as hh:mm tt, and
                            // WorkHrs holds the expected hours. That is 00:00 for full-day leave,
                            // the closing-adjusted text when a closing time applied, and
                            // dtTotalDuration otherwise. WorkHoursInMins is left unchanged in the
                            // closing-time case.
                            if (ShiftNo > 0)
                            {
                                if (shifttimes != "")
                                    strQuery += "Shift_StartTime =N'" + DateTime.Parse(shifttimes).ToString("hh:mm tt") + "',";

                                if (shifttime != "")
                                    strQuery += "Shift_EndTime =N'" + DateTime.Parse(shifttime).ToString("hh:mm tt") + "',";

                                if (strLeaveDay == "Full Day")
                                {
                                    strQuery += "WorkHrs =N'00:00'";
                                    strQuery += ",WorkHoursInMins =N'0'";
                                }
                                else if (isTotDurationChanged)
                                    strQuery += "WorkHrs =N'" + strTotDuration + "'";
                                else
                                {
                                    string strWorkHH = dtTotalDuration.Hour.ToString().Length > 1 ? dtTotalDuration.Hour.ToString() : "0" + dtTotalDuration.Hour.ToString();
                                    string strWorkMM = dtTotalDuration.Minute.ToString().Length > 1 ? dtTotalDuration.Minute.ToString() : "0" + dtTotalDuration.Minute.ToString();
                                    strQuery += "WorkHrs =N'" + strWorkHH + ":" + strWorkMM + "'";
                                    strQuery += ",WorkHoursInMins =N'" + (dtTotalDuration.Hour * 60 + dtTotalDuration.Minute) + "'";
                                }
                            }
                            else
                            {
                                strQuery += "Shift_StartTime = NULL,";
                                strQuery += "Shift_EndTime = NULL,";
                                strQuery += "WorkHrs = NULL";
                            }

                            DataTable dtOTStatus = new DataTable();
                            // When the employee is eligible for both overtime and comp-off, the
                            // status already in TA_Tbl_OverTimeStatus for this record is kept,
                            // otherwise Pending is written. With one of the two,
                            // gStrOverTimeStatus is written when there is overtime, otherwise
                            // NULL. With neither, OvertimeStatus is not touched.
                            if (inOT_Eligible == "True" && InCompoffEligible == "True")
                            {
                                strOTQuery = "select * from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID;
                                dtOTStatus = objDatafunction.ExeQuery(strOTQuery, "TA_Tbl_OverTimeStatus");
                                if (dtOTStatus.Rows.Count > 0)
                                    strQuery += ",OvertimeStatus = (select OverTimeStatus from TA_Tbl_OverTimeStatus where Process_RecID=" + inProcess_Rec_ID + ")";
                                else
                                    strQuery += ",OvertimeStatus =N'Pending'";
                            }
                            else if (inOT_Eligible == "True" || InCompoffEligible == "True")
                            {
                                if (totalOTMins > 0 && gStrOverTimeStatus != string.Empty)
                                    strQuery += ",OvertimeStatus =N'" + gStrOverTimeStatus + "'";
                                else
                                    strQuery += ",OvertimeStatus =NULL";
                            }

                            // EarlyEntry is judged against the adjusted expected start, while
                            // EarlyInmins came from the configured start. LateExit is flagged from
                            // the extra minutes, while its minutes come from the out punch past
                            // the adjusted end.
                            if (ShiftNo != -1 && autoFlag != "Y")
                            {
                                if (strPunchInTime != "" && DateTime.Parse(strShftSeq) > DateTime.Parse(strPunchInTime))
                                {
                                    strQuery += ",EarlyEntry = 1";
                                    strQuery += ",EarlyInmins = " + (intEarlyIn > 0 ? intEarlyIn : 0);
                                    strQuery += ",EarlyInHrs =N'" + strEarlyIn + "'";
                                }
                                else
                                {
                                    strQuery += ",EarlyEntry = 0";
                                    strQuery += ",EarlyInmins = 0";
                                    strQuery += ",EarlyInHrs =N'00:00'";
                                }

                                if (intExtraMins > 0)
                                {
                                    strQuery += ",LateExit = 1";
                                    strQuery += ",lateExitMins =" + (intLateOut > 0 ? intLateOut : 0);
                                    strQuery += ",lateExitHours =N'" + strLateOut + "'";
                                }
                                else
                                {
                                    strQuery += ",LateExit = 0";
                                    strQuery += ",lateExitMins =0";
                                    strQuery += ",lateExitHours =N'00:00'";
                                }
                            }
                            else
                            {
                                strQuery += ",LateExit = 0,EarlyEntry = 0";
                                strQuery += ",lateExitMins =0";
                                strQuery += ",lateExitHours =0";
                                strQuery += ",EarlyInmins = 0";
                                strQuery += ",EarlyInHrs =N'00:00'";
                            }

                            // ProcessFlag = 1 is set in the same statement as the results.
                            strQuery += ",HrsLess =N'" + strHrsless + "',HrsExtra =N'" + strHrsExtra + "',ExtraMins = " + (dblExtraMins > 0 ? dblExtraMins : 0) +
                                        ",OtMins = " + (totalOTMins > 0 ? totalOTMins : 0) + ",TotalDays = " + (totalDays > 0 ? totalDays : 0) +
                                        ",LeaveCode =N'" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1 ";
                            strQuery += ",LessHoursInMins =N'" + (totWorkHrs > 0 ? totWorkHrs : 0) + "'";
                            strQuery += "WHERE Process_Rec_ID = " + inProcess_Rec_ID;

                            if (strQuery != string.Empty)
                            {
                                OleDbParameter parUpdateQuery = new OleDbParameter("@UpdateQuery", strQuery);
                                OleDbParameter[] parameterArray = new OleDbParameter[1] { parUpdateQuery };
                                objDatafunction.SP_Execute(parameterArray, "Proc_Ta_UpdateProcessedDataForService");
                                // Allowances are calculated after the row is updated, from the
                                // final codes, net worked minutes and expected hours.
                                CalculateDifferentAllowances(inEmployee_Code_Id, dtCurrDate, ShiftNo, dayofWorkingHrs, strAttndCode, strAttndCode2, dtTotalDuration);
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData1); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                            return;
                        }
                    }
                    else
                    {
                        // One punch only: no worked hours, breaks, early-out or overtime are
                        // calculated, and breaks and worked time are written as zero or NULL.
                        // Night-shift detection and late entry run only for a real, non-zero shift
                        // id on a non-holiday.
                        try
                        {
                            bool isNightShift = false;
                            DateTime shiftStartTime = new DateTime();
                            DateTime shiftEndtime = new DateTime();
                            string shifttimes = string.Empty;
                            string shifttime = string.Empty;

                            if (ShiftNo != -1 && ShiftNo != 0 && autoFlag != "Y")
                            {
                                shiftStartTime = DateTime.Parse(strFromDate1 + " " + strShfthrsMins);
                                shiftEndtime = DateTime.Parse(strFromDate1 + " " + strShftDur);
                                shifttimes = shiftStartTime.ToString("hh:mm:ss tt");
                                shifttime = shiftEndtime.ToString("hh:mm:ss tt");

                                if (shifttimes.Substring(9, 2) == "PM" && shifttime.Substring(9, 2) == "AM")
                                {
                                    isNightShift = true;
                                }

                                // CalculateLateEntry works out late entry only when there is an in
                                // punch and no out punch.
                                if (blnFirst && !blnLast)
                                {
                                    if (strPunchInTime == string.Empty)
                                    {
                                        strPunchInTime = inInTime;
                                    }
                                    TimeSpan tsLateIn = CalculateLateEntry(inEmployee_Code_Id, dtCurrDate, strShfthrsMins, strGraceInTime, strSecondHalfStartTime, tsTmIN, dtDInTime, strFromDate1);
                                    intLateIn = tsLateIn.TotalMinutes;
                                    strLateIn = GetTotalHours(tsLateIn);
                                }
                            }

                            string strUpdateQuery = string.Empty;
                            strUpdateQuery = "UPDATE TA_Tbl_ProcessedData SET Shift_Id = " + ShiftNo;
                            // A missing in punch writes NULL to the in columns and zero late-in. A
                            // missing out punch clears the out columns along with early-out, extra
                            // time, overtime and its status.
                            if (strPunchInTime == string.Empty)
                            {
                                strUpdateQuery += ",InTime = NULL,LateIn='00:00',LateInMins=0";
                                strUpdateQuery += " ,Indate=NULL";
                                strUpdateQuery += " ,Inpunch=NULL";
                            }
                            else
                            {
                                strUpdateQuery += ",InTime = '" + strPunchInTime.Replace("'", "''") + "',LateIn = '" + strLateIn + "',LateInMins = " + (intLateIn > 0 ? intLateIn : 0);
                                strUpdateQuery += " ,Indate='" + strInDate + "'";
                                strUpdateQuery += " ,Inpunch='" + strInpunchType + "' ";
                            }

                            if (strPunchOutTime == string.Empty)
                            {
                                strUpdateQuery += ",OutTime = NULL,EarlyOut='00:00',EarlyOutMins=0,HrsExtra='00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT='00:00',OffOT='00:00',HolOT='00:00'";
                                strUpdateQuery += " ,Outdate=NULL";
                                strUpdateQuery += " ,Outpunch=NULL";
                            }
                            else
                            {
                                strUpdateQuery += ",OutTime = '" + strPunchOutTime + "'";
                                strUpdateQuery += " ,Outdate='" + strOutDate + "'";
                                strUpdateQuery += " ,Outpunch='" + strOutpunchType + "'";
                            }

                            // Same next-day first-half test as on the two-punch path. Here a
                            // failing Substring is caught by this branch's catch, which logs and
                            // returns.
                            bool isFirstHalfEndNextDay = false;
                            DateTime shiftFirsthalfastTime = DateTime.Parse(strFromDate1 + " " + strFirstHalfEndTime);
                            DateTime shiftStartDT = DateTime.Parse(strFromDate1 + " " + strShfthrsMins);
                            string strShiftStartTT = shiftStartDT.ToString("hh:mm:ss tt");
                            if (strShiftStartTT.Substring(strShiftStartTT.Length - 2, 2) == "PM" && strFirstHalfEndTime.Substring(strFirstHalfEndTime.Length - 2, 2) == "AM")
                            {
                                isFirstHalfEndNextDay = true;
                                shiftFirsthalfastTime = shiftFirsthalfastTime.AddDays(1);
                            }

                            // The half-day tests match the two-punch path, but each half is judged
                            // only from the punch it needs: the first half from the in punch, the
                            // second from the out punch. A half whose punch is missing keeps its
                            // earlier code.
                            if (ShiftNo != -1)
                            {
                                if (strLeaveDay != "Full Day")
                                {
                                    if (strPunchInTime != string.Empty)
                                    {
                                        if (strFirstHalfEndTime != "")
                                        {
                                            DateTime intm = DateTime.Parse(strFirstIn);
                                            intm = DateTime.Parse(intm.ToShortTimeString());
                                            DateTime bkFromTime = DateTime.Parse(strFirstHalfEndTime);
                                            TimeSpan ts3 = intm.Subtract(DateTime.Parse(bkFromTime.ToShortTimeString()));
                                            if (isNightShift)
                                            {
                                                if (strFirstIn.Substring(strFirstIn.Length - 2, 2) == "PM" && strFirstHalfEndTime.Substring(strFirstHalfEndTime.Length - 2, 2) == "AM")
                                                {
                                                    intm = DateTime.Parse(strFirstIn);
                                                    intm = DateTime.Parse(intm.ToShortTimeString());
                                                    bkFromTime = DateTime.Parse(strFirstHalfEndTime);
                                                    bkFromTime = bkFromTime.AddDays(1);
                                                    ts3 = intm.Subtract(DateTime.Parse(bkFromTime.ToShortTimeString()));
                                                    strAttndCode = (ts3.TotalMinutes > 0 ? "Present" : "Absent");
                                                }
                                                else if (isFirstHalfEndNextDay)
                                                {
                                                    strAttndCode = (DateTime.Parse(strFirstIn) >= shiftStartDT && DateTime.Parse(strFirstIn) <= shiftFirsthalfastTime ? "Present" : "Absent");
                                                }
                                                else
                                                {
                                                    strAttndCode = (ts3.TotalMinutes < 0 ? "Present" : "Absent");
                                                }
                                            }
                                            else
                                            {
                                                strAttndCode = (ts3.TotalMinutes < 0 ? "Present" : "Absent");
                                            }
                                        }
                                    }

                                    if (strPunchOutTime != string.Empty && strSecondHalfStartTime != string.Empty)
                                    {
                                        if (isNightShift)
                                        {
                                            if (strSecondHalfStartTime.Substring(strSecondHalfStartTime.Length - 2, 2) == "AM")
                                            {
                                                DateTime dtmLastOut = Convert.ToDateTime(strLastOut);
                                                DateTime dtmNextDate = dtCurrDate.AddDays(1);
                                                TimeSpan tsAfterSecondHalfStart = dtmLastOut.Subtract(Convert.ToDateTime(dtmNextDate.ToString("yyyy-MM-dd") + " " + strSecondHalfStartTime));
                                                strAttndCode2 = (tsAfterSecondHalfStart.TotalMinutes > 0 ? "Present" : "Absent");
                                            }
                                            else
                                            {
                                                DateTime dtmLastOut = Convert.ToDateTime(strLastOut);
                                                TimeSpan tsAfterSecondHalfStart = dtmLastOut.Subtract(Convert.ToDateTime(dtCurrDate.ToString("yyyy-MM-dd") + " " + strSecondHalfStartTime));
                                                strAttndCode2 = (tsAfterSecondHalfStart.TotalMinutes > 0 ? "Present" : "Absent");
                                            }
                                        }
                                        else
                                        {
                                            DateTime dtmLastOut = Convert.ToDateTime(strLastOut);
                                            TimeSpan tsAfterSecondHalfStart = dtmLastOut.Subtract(Convert.ToDateTime(dtCurrDate.ToString("yyyy-MM-dd") + " " + strSecondHalfStartTime));
                                            strAttndCode2 = (tsAfterSecondHalfStart.TotalMinutes > 0 ? "Present" : "Absent");
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A shift id of -1 gives Weekly Off. A holiday then overrides it,
                                // and leave below overrides the halves it covers.
                                strAttndCode = "Weekly Off";
                                strAttndCode2 = "Weekly Off";
                                strAttendance = "Weekly Off";
                            }

                            if (autoFlag == "Y")
                            {
                                strAttndCode = "Holiday";
                                strAttndCode2 = "Holiday";
                                strAttendance = "Holiday";
                            }

                            // Leave is applied from the first leave row only, with the strLeaveDay
                            // left by the leave loop. Full-day leave sets TotalDays to 1 without
                            // changing the codes. Session leave sets the matching half and
                            // TotalDays to 0.5.
                            if (dtLeaveTime.Rows.Count > 0)
                            {
                                if (strLeaveCategory != string.Empty)
                                {
                                    if (strLeaveCategory == "Leave")
                                    {
                                        if (dtLeaveTime.Rows[0]["LeaveType_id"] != DBNull.Value)
                                        {
                                            if (int.Parse(dtLeaveTime.Rows[0]["LeaveType_id"].ToString()) > 0)
                                            {
                                                strLeaveType = GetLeaveType(int.Parse(dtLeaveTime.Rows[0]["LeaveType_id"].ToString()));
                                                if (strLeaveType != string.Empty)
                                                {
                                                    switch (strLeaveDay)
                                                    {
                                                        case "Full Day":
                                                            totalDays = 1;
                                                            break;
                                                        case "First Session":
                                                            strAttndCode = strLeaveType;
                                                            totalDays = 0.5;
                                                            break;
                                                        case "Second Session":
                                                            strAttndCode2 = strLeaveType;
                                                            totalDays = 0.5;
                                                            break;
                                                    }
                                                    strAttendance = strLeaveType;
                                                }
                                            }
                                            else
                                            {
                                                if (strLeaveDay == "Full Day")
                                                {
                                                    totalDays = 1;
                                                }
                                                strAttendance = Convert.ToString(dtLeaveTime.Rows[0]["Type"]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        strAttendance = strLeaveCategory;
                                        switch (strLeaveDay)
                                        {
                                            case "Full Day":
                                                totalDays = 1;
                                                break;
                                            case "First Session":
                                                strAttndCode = strLeaveCategory;
                                                totalDays = 0.5;
                                                break;
                                            case "Second Session":
                                                strAttndCode2 = strLeaveCategory;
                                                totalDays = 0.5;
                                                break;
                                        }
                                    }
                                }
                            }

                            TimeSpan tsEarlyIn = new TimeSpan();
                            TimeSpan tsLateOut = new TimeSpan();

                            if (strPunchInTime != "" && ShiftNo != -1 && autoFlag != "Y" && strLeaveDay != "Full Day")
                            {
                                if (DateTime.Parse(strShfthrsMins) > DateTime.Parse(strPunchInTime))
                                {
                                    tsEarlyIn = DateTime.Parse(strShfthrsMins).Subtract(DateTime.Parse(strPunchInTime));
                                    intEarlyIn = tsEarlyIn.TotalMinutes;
                                    strEarlyIn = GetTotalHours(tsEarlyIn);
                                }
                            }

                            if (strPunchOutTime != "" && ShiftNo != -1 && autoFlag != "Y" && strLeaveDay != "Full Day")
                            {
                                if (DateTime.Parse(strShftDur) < DateTime.Parse(strPunchOutTime))
                                {
                                    tsLateOut = DateTime.Parse(strPunchOutTime).Subtract(DateTime.Parse(strShftDur));
                                    intLateOut = tsLateOut.TotalMinutes;
                                    strLateOut = GetTotalHours(tsLateOut);
                                }
                            }

                            // Any punch clears Status and resets bonus leave for a BL record.
                            if (strPunchInTime != string.Empty || strPunchOutTime != string.Empty)
                            {
                                if (inStatus == "BL")
                                {
                                    ResetBonusLeave(inEmployee_Code_Id, dtCurrDate);
                                }
                                strUpdateQuery += ",Status = NULL";
                            }

                            if (strPunchInTime == string.Empty && strPunchOutTime == string.Empty)
                            {
                                if (inStatus == "BL")
                                {
                                    if (intCheckHoliday != 0)
                                    {
                                        strUpdateQuery += ",Attendance =N'Holiday',FNAttendanceCode =N'Holiday',ANAttendanceCode =N'Holiday',Status = NULL";
                                        ResetBonusLeave(inEmployee_Code_Id, dtCurrDate);
                                    }
                                    else if (ShiftNo == -1)
                                    {
                                        strUpdateQuery += ",Attendance =N'Weekly Off',FNAttendanceCode =N'Weekly Off',ANAttendanceCode =N'Weekly Off',Status = NULL";
                                        ResetBonusLeave(inEmployee_Code_Id, dtCurrDate);
                                    }
                                    else if (dtLeaveTime.Rows.Count > 0)
                                    {
                                        if (strLeaveCategory != string.Empty)
                                        {
                                            if (strLeaveCategory == "Leave")
                                            {
                                                if (dtLeaveTime.Rows[0]["LeaveType_id"] != DBNull.Value)
                                                {
                                                    if (int.Parse(dtLeaveTime.Rows[0]["LeaveType_id"].ToString()) > 0)
                                                    {
                                                        strLeaveType = GetLeaveType(int.Parse(dtLeaveTime.Rows[0]["LeaveType_id"].ToString()));
                                                        if (strLeaveType != string.Empty)
                                                        {
                                                            switch (strLeaveDay)
                                                            {
                                                                case "Full Day":
                                                                    totalDays = 1;
                                                                    break;
                                                                case "First Session":
                                                                    strAttndCode = strLeaveType;
                                                                    totalDays = 0.5;
                                                                    break;
                                                                case "Second Session":
                                                                    strAttndCode2 = strLeaveType;
                                                                    totalDays = 0.5;
                                                                    break;
                                                            }
                                                            strAttendance = strLeaveType;
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                strAttendance = strLeaveCategory;
                                                switch (strLeaveDay)
                                                {
                                                    case "Full Day":
                                                        totalDays = 1;
                                                        break;
                                                    case "First Session":
                                                        strAttndCode = strLeaveCategory;
                                                        totalDays = 0.5;
                                                        break;
                                                    case "Second Session":
                                                        strAttndCode2 = strLeaveCategory;
                                                        totalDays = 0.5;
                                                        break;
                                                }
                                            }
                                        }

                                        strUpdateQuery += ",Attendance =N'" + strAttendance.Replace("'", "''") + "',LeaveCode = N'" + strLeaveCode.Replace("'", "''") +
                                                          "',Status = NULL  , FNAttendanceCode= N'" + strAttndCode.Replace("'", "''") + "' ,ANAttendanceCode=N'" + strAttndCode2.Replace("'", "''") + "'";
                                        ResetBonusLeave(inEmployee_Code_Id, dtCurrDate);
                                    }
                                }
                                else
                                {
                                    strUpdateQuery += " ,FNAttendanceCode=N'" + strAttndCode.Replace("'", "''") + "' ,ANAttendanceCode=N'" + strAttndCode2.Replace("'", "''") + "'";
                                }
                            }
                            else
                            {
                                // A straight shift with a punch is Present on both halves.
                                if (isstraightShift && (strPunchInTime != "" || strPunchOutTime != ""))
                                {
                                    strAttndCode = "Present";
                                    strAttndCode2 = "Present";
                                }
                                strUpdateQuery += " ,FNAttendanceCode=N'" + strAttndCode.Replace("'", "''") + "' ,ANAttendanceCode=N'" + strAttndCode2.Replace("'", "''") + "'";
                            }

                            // Here early entry and late exit are both judged against the
                            // configured shift start and end, not the adjusted ones.
                            if (ShiftNo != -1 && autoFlag != "Y")
                            {
                                if (strPunchInTime != "")
                                {
                                    if (DateTime.Parse(strShfthrsMins) > DateTime.Parse(strPunchInTime))
                                    {
                                        strUpdateQuery += ",EarlyEntry = 1";
                                        strUpdateQuery += ",EarlyInmins = " + (intEarlyIn > 0 ? intEarlyIn : 0);
                                        strUpdateQuery += ",EarlyInHrs = '" + strEarlyIn + "'";
                                    }
                                    else
                                    {
                                        strUpdateQuery += ",EarlyEntry = 0";
                                        strUpdateQuery += ",EarlyInmins = 0";
                                        strUpdateQuery += ",EarlyInHrs = '00:00'";
                                    }
                                }
                                else
                                {
                                    strUpdateQuery += ",EarlyEntry = 0";
                                }

                                if (strPunchOutTime != "")
                                {
                                    if (DateTime.Parse(strShftDur) < DateTime.Parse(strPunchOutTime))
                                    {
                                        strUpdateQuery += ",LateExit = 1";
                                        strUpdateQuery += ",lateExitMins =" + (intLateOut > 0 ? intLateOut : 0);
                                        strUpdateQuery += ",LateExitHours = '" + strLateOut + "'";
                                    }
                                    else
                                    {
                                        strUpdateQuery += ",LateExit = 0";
                                        strUpdateQuery += ",lateExitMins = 0";
                                        strUpdateQuery += ",LateExitHours = '00:00'";
                                    }
                                }

                                if (shifttimes != "")
                                    strUpdateQuery += ",Shift_StartTime = '" + DateTime.Parse(shifttimes).ToString("hh:mm tt") + "'";

                                if (shifttime != "")
                                    strUpdateQuery += ",Shift_EndTime = '" + DateTime.Parse(shifttime).ToString("hh:mm tt") + "'";
                            }
                            else
                            {
                                strUpdateQuery += ",LateExit = 0,EarlyEntry = 0";
                                strUpdateQuery += ",Shift_StartTime = NULL";
                                strUpdateQuery += ",Shift_EndTime = NULL";
                            }

                            // On this path break, lunch and worked time are written as zero and
                            // HrsWork as NULL. ProcessFlag = 1 marks the row handled.
                            strUpdateQuery += ",BreakHrs = '00:00'";
                            strUpdateQuery += ",LunchHrs = '00:00'";
                            strUpdateQuery += ",HoursWorkInMins = '0'";
                            strUpdateQuery += ",BreakHrsInMins = '0'";
                            strUpdateQuery += ",LunchHrsInMins = '0'";
                            strUpdateQuery += ",YearSettingId = '" + YearsettingsID + "'";
                            strUpdateQuery += ",HrsWork = NULL,TotalDays = " + (totalDays > 0 ? totalDays : 0) + ",ProcessFlag = 1 WHERE Process_Rec_ID = " + inProcess_Rec_ID;

                            if (strUpdateQuery != string.Empty)
                            {
                                OleDbParameter parUpdateQuery = new OleDbParameter("@UpdateQuery", strUpdateQuery);
                                OleDbParameter[] parameterArray = new OleDbParameter[1] { parUpdateQuery };
                                objDatafunction.SP_Execute(parameterArray, "Proc_Ta_UpdateProcessedDataForService");
                            }
                        }
                        catch (Exception ex)
                        {
                            WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData2); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
                            return;
                        }
                    }

                    // Package id 155 also gets UpdateAttendance_NordaNix. UpdateAttendanceLateIn
                    // then runs for every record that had a punch and was not aborted.
                    if (strPackageID != null)
                    {
                        if (strPackageID.Length > 0)
                        {
                            if (strPackageID[0] != "")
                                if (strPackageID[0] == "155")
                                    UpdateAttendance_NordaNix(inEmployee_Code_Id, dtCurrDate, 4, strAttndCode, strAttndCode2, strPunchInTime, strPunchOutTime, ShiftNo);
                        }
                    }
                    UpdateAttendanceLateIn(inEmployee_Code_Id, dtCurrDate, gintCompanyId);
                }
                else
                {
                    // No punch at all: the day-type, leave and expected-hours values gathered
                    // above are handed to UpdateAttendance_PunchesNotAvailed.
                    UpdateAttendance_PunchesNotAvailed(inProcess_Rec_ID, inEmployee_Id, inEmployee_Code_Id, inDate, isTotDurationChanged, YearsettingsID, ShiftNo, dtCurrDate, dtShftDetails, dtTotalDuration, strTotDuration, incompleteWeeklyOff, intCheckHoliday, dtLeaveTime, 0, 0, strLeaveCode, strLeaveCategory);
                    if (strPackageID != null)
                    {
                        if (strPackageID.Length > 0)
                        {
                            if (strPackageID[0] != "")
                            {
                                if (strPackageID[0] == "155")
                                    UpdateAttendance_NordaNix(inEmployee_Code_Id, dtCurrDate, 4, strAttndCode, strAttndCode2, strPunchInTime, strPunchOutTime, ShiftNo);
                            }
                        }
                    }
                }

                // Runs after every path that was not ended by an early return.
                UpdateAttendanceAsAbsentOnOffAndHolidayDates(inEmployee_Code_Id, dtCurrDate, gintCompanyId);
            }
            catch (Exception ex)
            {
                // Single quotes are stripped from the message before it is passed with the record
                // id to Proc_Ta_SkipErroredDataForService. The full exception still goes to the
                // event log.
                string errorMsg = ex.Message.ToString().Replace("'", "");
                OleDbParameter parProcRcdID = new OleDbParameter("@Process_Rec_ID", inProcess_Rec_ID);
                OleDbParameter parErrorMessage = new OleDbParameter("@errorMessage", errorMsg);
                OleDbParameter[] parameterArray = new OleDbParameter[2] { parProcRcdID, parErrorMessage };
                objDatafunction.SP_Execute(parameterArray, "Proc_Ta_SkipErroredDataForService");
                WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
            }
        }
    }
}
