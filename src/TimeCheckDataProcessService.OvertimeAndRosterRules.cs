/*
 * Works out the overtime split for one shift day and keeps it in shared instance fields, runs the
 * stored procedures for roster and salary attendance, and sets up and tears down the Windows
 * service. GetOvertimeDetails returns nothing. It writes the three overtime minute values and
 * their formatted strings into fields, so a caller reads those fields after the call. The roster
 * methods pass their arguments to stored procedures through objDatafunction and return nothing.
 * InitializeComponent turns on the service's control capabilities, and Dispose releases the
 * component container.
 */
using System;
using System.Data.OleDb;
using System.Data;
using System.ServiceProcess;
using System.Diagnostics;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        #region ValidateOvertime
        /// <summary>
        /// ShftHolyOverTime scales the minutes that the procedure returns, while a zero value
        /// clears every result. Failures are logged and swallowed here, so the caller always
        /// carries on with the six fields set.
        /// </summary>
        public void GetOvertimeDetails(DateTime firstpunchTime, DateTime lastpunchtime, int companyID, double totalOT, double ShftHolyOverTime, string inIsOTRoundOff, long inShiftSettingsId, string flag, int shiftID, DateTime shiftDate)
        {
            try
            {
                DataTable dt = new DataTable();

                OleDbParameter prm1 = new OleDbParameter("@FirstInDateTime", firstpunchTime);
                OleDbParameter prm2 = new OleDbParameter("@LastOutDateTime", lastpunchtime);
                OleDbParameter prm3 = new OleDbParameter("@CompanyID", companyID);
                OleDbParameter prm4 = new OleDbParameter("@TotalOTMins", totalOT);
                OleDbParameter prm5 = new OleDbParameter("@flag", flag);
                OleDbParameter prm6 = new OleDbParameter("@ShiftID", shiftID);
                OleDbParameter prm7 = new OleDbParameter("@ShiftDate", shiftDate);

                OleDbParameter[] prams = { prm1, prm2, prm3, prm4, prm5, prm6, prm7 };

                dt = objDatafunction.SelectDatas(prams, "CalculateSpecialOvertimeOnWeeklyAndHolidays");

                // With no rows returned, the six fields keep whatever values they already had; a NULL
                // column leaves its own field as it was.
                if (dt.Rows.Count > 0)
                {
                    if (dt.Rows[0]["Normal"] != DBNull.Value)
                        NormalOTmins = Convert.ToDouble(dt.Rows[0]["Normal"]);

                    if (dt.Rows[0]["Special1"] != DBNull.Value)
                        Spec_OTmins1 = Convert.ToDouble(dt.Rows[0]["Special1"]);

                    if (dt.Rows[0]["Special2"] != DBNull.Value)
                        Spec_OTmins2 = Convert.ToDouble(dt.Rows[0]["Special2"]);

                    // For example, 120 returned Normal minutes with a factor of 1.5 become 180
                    // before any rounding.
                    if (ShftHolyOverTime != 0)
                    {
                        NormalOTmins = NormalOTmins * ShftHolyOverTime;
                        Spec_OTmins1 = Spec_OTmins1 * ShftHolyOverTime;
                        Spec_OTmins2 = Spec_OTmins2 * ShftHolyOverTime;

                        // The comparison is exact, so only "True" or "1" turn on rounding. Values
                        // such as "true" or "yes" skip it.
                        if (inIsOTRoundOff == "True" || inIsOTRoundOff == "1")
                        {
                            // Each figure is rounded on its own with the shift's settings, so the
                            // three results are not rounded as a sum.
                            NormalOTmins = OverTimeRoundOff(NormalOTmins, inShiftSettingsId, "True");
                            Spec_OTmins1 = OverTimeRoundOff(Spec_OTmins1, inShiftSettingsId, "True");
                            Spec_OTmins2 = OverTimeRoundOff(Spec_OTmins2, inShiftSettingsId, "True");
                        }

                        strNormalOT = TimeFormat(NormalOTmins);
                        strspecialOT1 = TimeFormat(Spec_OTmins1);
                        strspecialOT2 = TimeFormat(Spec_OTmins2);
                    }
                    else
                    {
                        // A zero factor discards whatever the procedure returned, and the minutes
                        // and strings are all cleared together.
                        strNormalOT = "00:00";
                        strspecialOT1 = "00:00";
                        strspecialOT2 = "00:00";
                        NormalOTmins = 0;
                        Spec_OTmins1 = 0;
                        Spec_OTmins2 = 0;
                    }
                }
            }
            catch (Exception ex)
            {

                // Resetting all six fields stops a caller from reading values left over from an
                // earlier shift after a partial failure.
                strNormalOT = "00:00";
                strspecialOT1 = "00:00";
                strspecialOT2 = "00:00";
                NormalOTmins = 0;
                Spec_OTmins1 = 0;
                Spec_OTmins2 = 0;

                // The log records the call inputs so the failing shift can be traced. The
                // multiplier and the round-off flag are not included.
                WriteErrorToEventLog("DataProcess", "Function : GetOvertimeDetails(); FirstInDateTime : " + firstpunchTime + "; LastOutDateTime : " + lastpunchtime + "; CompanyID : " + companyID + "; TotalOTMins : " + totalOT + "; flag : " + flag + "; ShiftID : " + shiftID + "; Error : " + ex.ToString());

            }
        }
        #endregion

        #region For RosterSalaryCalculation

        /// <summary>
        /// Unlike GetOvertimeDetails, this method and the other roster methods pass any database
        /// error up to their caller.
        /// </summary>
        public void UpdateAttendanceLateIn(string EmployeeCodeID, DateTime Date, int intCompanyId)
        {
            try
            {

                OleDbParameter prm1 = new OleDbParameter("@EmployeeCodeId", EmployeeCodeID);
                OleDbParameter prm2 = new OleDbParameter("@ShiftDate", Date);
                OleDbParameter prm3 = new OleDbParameter("@CompanyId", intCompanyId);
                // The array puts the date first and the employee code second, so SP_Execute
                // receives date, employee, company rather than the order the parameters were built
                // in.
                OleDbParameter[] prams = { prm2, prm1, prm3 };
                objDatafunction.SP_Execute(prams, "PROC_TA_AttendanceUpdationBasedOnLateIn");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void UpdateAttendanceAsAbsentOnOffAndHolidayDates(string EmployeeCodeID, DateTime Date, int intCompanyId)
        {
            try
            {

                OleDbParameter prm1 = new OleDbParameter("@EmployeeCodeId", EmployeeCodeID);
                OleDbParameter prm2 = new OleDbParameter("@Date", Date);
                OleDbParameter prm3 = new OleDbParameter("@CompanyId", intCompanyId);
                // The same date, employee, company order is used here.
                OleDbParameter[] prams = { prm2, prm1, prm3 };
                objDatafunction.SP_Execute(prams, "Proc_TA_MarkAbsentForWeekoffHoliday");
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public void CalculateDifferentAllowances(string EmployeeCodeID, DateTime Date, int shiftID, double TotalWorkingHoursMins, string fnAtttendance, string anAtttendance, DateTime definedHours)
        {
            try
            {
                OleDbParameter prm1 = new OleDbParameter("@EmployeeCodeId", EmployeeCodeID);
                OleDbParameter prm2 = new OleDbParameter("@ShiftID", shiftID);
                OleDbParameter prm3 = new OleDbParameter("@TotalWorkingHoursMins", TotalWorkingHoursMins);
                OleDbParameter prm4 = new OleDbParameter("@FNAtttendance", fnAtttendance);
                OleDbParameter prm5 = new OleDbParameter("@ANAtttendance", anAtttendance);
                // Only the time of day is sent, as minutes: 08:30 becomes 8*60+30 = 510. The date
                // part and the seconds are dropped.
                OleDbParameter prm6 = new OleDbParameter("@DefinedHours", (definedHours.Hour * 60) + definedHours.Minute);
                OleDbParameter prm7 = new OleDbParameter("@shiftDate", Date);
                OleDbParameter[] prams = { prm1, prm2, prm3, prm4, prm5, prm6, prm7 };
                objDatafunction.SP_Execute(prams, "Proc_TA_Calculate_Diff_Allowances");
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose and not during
            // finalization. The base call runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// eventLog1 is created between BeginInit and EndInit. The capability flags let the service
        /// control manager send pause, continue, shutdown, power and session-change commands to the
        /// service.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            // 
            // TimeCheckDataProcessService
            // 
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.ServiceName = "TimeCheckDataProcessService";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();

        }
    }
}
