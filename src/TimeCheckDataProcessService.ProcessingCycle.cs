/*
 * Runs a processing cycle as a Windows service on a timer. The constructor wires the timer's
 * Elapsed event to ProcessData; OnStart and OnContinue start the timer, and OnStop and OnPause
 * stop it. Each cycle reads its settings into instance fields and runs the three preparation
 * steps. It then fetches the company's rows and hands each row to the flexible-hours or
 * fixed-hours calculation, which read those fields. A lock lets only one cycle run at a time, so
 * no two cycles ever write the fields at once, and any failure in the cycle is written to the
 * Application event log and ends that cycle.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;

namespace TimecheckDataProcess
{
    public partial class TimeCheckDataProcessService : ServiceBase
    {
        private System.ComponentModel.IContainer components = null;
        private System.Diagnostics.EventLog eventLog1;
        private System.Timers.Timer timerProcess;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on thread-pool threads and keeps ticking while a
        /// handler runs, so a new tick can arrive mid-cycle; this object is what turns it away.
        /// </summary>
        private readonly object objProcessLock = new object();

        DataFunction objDatafunction = new DataFunction();
        /// <summary>
        /// Cleared before each row so that a leave day found for one row does not carry into the
        /// next.
        /// </summary>
        string strLeaveDay = string.Empty;
        DataTable dtPermission = new DataTable();
        DataTable dtPermissionEndtime = new DataTable();
        DateTime dtmPermissionFromDateTime;
        DateTime dtmPermissionToDateTime;
        double NormalOTmins, Spec_OTmins1, Spec_OTmins2;
        string strNormalOT, strspecialOT1, strspecialOT2;
        string[] strPackageID;
        int gintCompanyId;
        string gstrCompanyId;
        string gStrOverTimeStatus;
        string gstrDefaultMonthClosureDate;

        public TimeCheckDataProcessService()
        {
            InitializeComponent();
            // The interval is in milliseconds: a TimerInterval of 60000 starts a cycle every
            // minute.
            timerProcess = new System.Timers.Timer(Convert.ToDouble(ConfigurationManager.AppSettings["TimerInterval"]));
            // Sender and event arguments are dropped; the cycle takes what it needs from
            // configuration and the database.
            timerProcess.Elapsed += (sender, e) => ProcessData();
        }

        protected override void OnStart(string[] args)
        {
            timerProcess.Start();
        }

        protected override void OnStop()
        {
            timerProcess.Stop();
        }

        protected override void OnPause()
        {
            // Stopping the timer only prevents new ticks; a cycle already inside ProcessData runs
            // to its end.
            timerProcess.Stop();
        }

        protected override void OnContinue()
        {
            timerProcess.Start();
        }

        public void WriteErrorToEventLog(string strSource, string strMessage)
        {
            // The source is registered under the Application log the first time it is seen, and
            // Source must be set before WriteEntry so that the entry carries it.
            if (!EventLog.SourceExists(strSource))
                EventLog.CreateEventSource(strSource, "Application");
            eventLog1.Source = strSource;
            eventLog1.WriteEntry(strMessage, EventLogEntryType.Error);
        }

        /// <summary>
        /// One processing cycle: reads the settings, prepares the processing window and the
        /// missed-out employees' rows, then works out every waiting row of the company. A cycle
        /// that finds the previous one still working does nothing.
        /// </summary>
        public void ProcessData()
        {
            // TryEnter with no timeout returns false at once when another cycle holds the lock, so
            // overlapping ticks are dropped rather than queued.
            if (!Monitor.TryEnter(objProcessLock))
                return;
            try
            {
                gintCompanyId = GetCompanyId(Convert.ToInt32(ConfigurationManager.AppSettings["CompanyId"]));
                gstrDefaultMonthClosureDate = ConfigurationManager.AppSettings["DefaultMonthClosureDate"];
                // A comma-separated list: "1,3" gives {"1", "3"}, and an empty value gives one
                // empty string rather than an empty array.
                strPackageID = Convert.ToString(ConfigurationManager.AppSettings["PackageID"]).Split(',');
                DataTable dtOverTimeStatus = OverTimeStatus(gintCompanyId);
                // When there is no row for the company, the status is left empty rather than
                // failing.
                gStrOverTimeStatus = dtOverTimeStatus.Rows.Count > 0 ? Convert.ToString(dtOverTimeStatus.Rows[0]["OverTimeStatus"]) : string.Empty;

                // These steps run before the select below, so the rows they add, such as the
                // missed-out employees' rows, are in this cycle's list.
                UpdateBLLeave();
                FillTempProcessTable();
                FillMissedOutEmployees();

                OleDbParameter[] selectParam = { new OleDbParameter("@CompanyId", gintCompanyId) };
                DataTable dtProcessData = objDatafunction.SelectDatas(selectParam, "Proc_Ta_GetProcessDataForService");
                foreach (DataRow dr in dtProcessData.Rows)
                {
                    strLeaveDay = string.Empty;
                    // The row's FlexibleHours setting and the employee's own flag together choose
                    // the calculation; only the flexible one takes IsHalfDayAttendance,
                    // LateEntryCalc and EarlyOutCalc.
                    if (AllowFlexibleHours(Convert.ToInt32(dr["FlexibleHours"]), Convert.ToString(dr["IsEmployeewiseFlexiHours"])))
                    {
                        FlexibleHoursCalculation(Convert.ToInt64(dr["Process_Rec_ID"]), Convert.ToInt32(dr["Employee_Id"]), Convert.ToString(dr["Employee_Code_Id"]), Convert.ToString(dr["ProcessDate"]),
                            Convert.ToString(dr["InTime"]), Convert.ToString(dr["OT_Eligible"]), Convert.ToString(dr["Status"]), Convert.ToDouble(dr["WeekOffOverTime"]), Convert.ToDouble(dr["HolidayOverTime"]),
                            Convert.ToString(dr["HolidayOnWeeklyOff"]), Convert.ToInt64(dr["ShiftSettings_Id"]), Convert.ToString(dr["IsOTRoundOff"]), Convert.ToString(dr["IsHalfDayAttendance"]),
                            Convert.ToString(dr["LevelId"]), Convert.ToString(dr["CompOff_Eligible"]), Convert.ToInt32(dr["LateEntryCalc"]), Convert.ToInt32(dr["EarlyOutCalc"]),
                            Convert.ToInt32(dr["EarlyEntryCalc"]), Convert.ToInt32(dr["LateExitCalc"]));
                    }
                    else
                    {
                        NonFlexibleHoursCalculation(Convert.ToInt64(dr["Process_Rec_ID"]), Convert.ToInt32(dr["Employee_Id"]), Convert.ToString(dr["Employee_Code_Id"]), Convert.ToString(dr["ProcessDate"]),
                            Convert.ToString(dr["InTime"]), Convert.ToString(dr["OT_Eligible"]), Convert.ToString(dr["Status"]), Convert.ToDouble(dr["WeekOffOverTime"]), Convert.ToDouble(dr["HolidayOverTime"]),
                            Convert.ToString(dr["HolidayOnWeeklyOff"]), Convert.ToInt64(dr["ShiftSettings_Id"]), Convert.ToString(dr["IsOTRoundOff"]),
                            Convert.ToString(dr["LevelId"]), Convert.ToString(dr["CompOff_Eligible"]), Convert.ToInt32(dr["EarlyEntryCalc"]), Convert.ToInt32(dr["LateExitCalc"]));
                    }
                }
            }
            catch (Exception ex)
            {
                // The loop sits inside this try, so one exception skips the remaining rows of this
                // cycle. If the exception came before GetCompanyId returned, the id written is the
                // previous cycle's.
                WriteErrorToEventLog("DataProcess", "function : ProcessData ; CompanyId : " + gintCompanyId + " ; Error : " + ex.ToString());
            }
            finally
            {
                // Released in finally so that the next tick can run even after a failure; this
                // line is only reached after TryEnter succeeded.
                Monitor.Exit(objProcessLock);
            }
        }
    }
}
