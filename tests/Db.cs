using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using MySqlConnector;
using TimecheckDataProcess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimecheckDataProcess.Tests
{
    /// <summary>
    /// Rows for the tests, written with parameterised SQL into the database that README's setup
    /// makes, and the service's own cycle run over them. Every test starts from empty tables and a
    /// company (level 1) with an office (level 2), a 09:00 AM–06:00 PM shift (grace 00:10, lunch
    /// 01:00–02:00 PM, overtime from 00:30 up to 03:00) and basic shift settings.
    /// </summary>
    static class Db
    {
        public static readonly DateTime Today = DateTime.Today;
        public static readonly string EventLogFolder = Path.Combine(Path.GetTempPath(), "timecheck-test-eventlog");

        static Db()
        {
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + EventLogFolder);
        }

        static DataTable Query(string sql, object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(ConfigurationManager.AppSettings["ConnectionString"]))
            {
                connection.Open();
                MySqlCommand command = new MySqlCommand(sql, connection);
                foreach (object value in values)
                    command.Parameters.Add(new MySqlParameter { Value = value });
                DataTable table = new DataTable();
                new MySqlDataAdapter(command).Fill(table);
                return table;
            }
        }

        /// <summary>Runs the statement; the first value of its first row, or null.</summary>
        public static object Scalar(string sql, params object[] values)
        {
            DataTable table = Query(sql, values);
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        public static DataRow Row(string sql, params object[] values)
        {
            DataTable table = Query(sql, values);
            return table.Rows.Count > 0 ? table.Rows[0] : null;
        }

        /// <summary>The processed row of an employee's date.</summary>
        public static DataRow Processed(string code, DateTime date)
        {
            return Row("SELECT * FROM TA_Tbl_ProcessedData WHERE Employee_Code_Id = ? AND ProcessDate = ?", code, date);
        }

        /// <summary>Empties every table and lays the company out, with a processing window from
        /// windowStart to today.</summary>
        public static void Reset(DateTime windowStart)
        {
            foreach (DataRow table in Query("SHOW FULL TABLES WHERE Table_type = 'BASE TABLE'", new object[0]).Rows)
                Scalar("TRUNCATE TABLE `" + table[0] + "`");
            Scalar("INSERT INTO TA_Tbl_Level (Level_Id, Level_Name, Parent_Id) VALUES (1, 'Company', NULL), (2, 'Office', 1)");
            Scalar("INSERT INTO TA_Tbl_MonthClosure (CompanyId, Month_EndDate) VALUES (1, ?)", windowStart.AddDays(-1));
            Scalar("INSERT INTO TA_Tbl_YearSettings (Year_FromDate, Year_ToDate) VALUES (?, ?)", Today.AddYears(-1), Today.AddYears(1));
            Scalar("INSERT INTO TA_Tbl_Shift (Shift_Id, Shift_Name, Shift_StartTime, Shift_EndTime, Shift_TotalWorkingHours, Shift_FirstHalf_EndTime, " +
                "Shift_SecondHalf_StartTime, Shift_FirstHalfWorkingHours, Shift_SecondHalfWorkingHours, Shift_BreakStartTime2, Shift_BreakEndTime2, " +
                "Shift_GraceInTime, Shift_GraceOutTime, Shift_WorkingDay_OverTime, Shift_MinTimeOT, Shift_MaxTimeOT) " +
                "VALUES (1, 'General', '09:00 AM', '06:00 PM', '08:00', '01:00 PM', '02:00 PM', '04:00', '04:00', '01:00 PM', '02:00 PM', '00:10', '00:00', 1, '00:30', '03:00')");
            Scalar("INSERT INTO TA_Tbl_BasicShiftSettings (LevelId, AfterShiftTime, DefinedWorkhrs, OverTimeStatus, WeekOffOverTime, HolidayOverTime, " +
                "FlexibleHours, LateEntryCalc, EarlyOutCalc) VALUES (1, 1, 1, 'Approved', 1, 2, 2, 1, 1)");
        }

        /// <summary>An OT-eligible employee of the level, on shift 1 for the last month.</summary>
        public static void Employee(string code, int levelId = 2, bool flexible = false)
        {
            Scalar("INSERT INTO TA_Tbl_Employee (Employee_Code_Id, Employee_Name, LevelId, OT_Eligible, IsEmployeewiseFlexiHours) VALUES (?, ?, ?, 1, ?)",
                code, code, levelId, flexible);
            Scalar("INSERT INTO TA_Tbl_ShiftRoster (Employee_Id, Shift_Id, Roster_FromDate, Roster_ToDate) SELECT Employee_Id, 1, ?, ? FROM TA_Tbl_Employee WHERE Employee_Code_Id = ?",
                Today.AddDays(-40), Today, code);
        }

        /// <summary>A punch pair of the date; a null time leaves that punch out. The out punch may
        /// fall on a later day.</summary>
        public static void Punch(string code, DateTime date, string inTime, string outTime, int outDays = 0)
        {
            Scalar("INSERT INTO TA_Tbl_ClockDetails (Clk_EmpId, Clk_Date, Clk_InDate, Clk_InTime, Clk_OutDate, Clk_OutTime, Clk_InPunchType, Clk_OutPunchType) VALUES (?, ?, ?, ?, ?, ?, 'In', 'Out')",
                code, date, inTime == null ? (object)null : date, inTime, outTime == null ? (object)null : date.AddDays(outDays), outTime);
        }

        /// <summary>Starts the built service under mono-service, as README's start command does,
        /// with its timer set to one second and the given package ids, and waits until the row is
        /// worked out. Returns the host process, still running; Stop ends it.</summary>
        public static Process StartService(long processRecId, string packageId)
        {
            string folder = Path.Combine(Path.GetTempPath(), "timecheck-test-service");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            string built = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string file in Directory.GetFiles(built, "*.dll").Concat(new[] { Path.Combine(built, "TimecheckDataProcess.exe") }))
                File.Copy(file, Path.Combine(folder, Path.GetFileName(file)));
            string config = File.ReadAllText(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile)
                .Replace("key=\"PackageID\" value=\"\"", "key=\"PackageID\" value=\"" + packageId + "\"");
            File.WriteAllText(Path.Combine(folder, "TimecheckDataProcess.exe.config"), config);

            ProcessStartInfo start = new ProcessStartInfo("mono-service", "--no-daemon -l:service.lock TimecheckDataProcess.exe") { WorkingDirectory = folder, UseShellExecute = false };
            start.EnvironmentVariables["LANG"] = "en_US.UTF-8";
            start.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + EventLogFolder;
            Process host = Process.Start(start);
            for (int i = 0; i < 60 && Convert.ToInt32(Scalar("SELECT ProcessFlag FROM TA_Tbl_ProcessedData WHERE Process_Rec_ID = ?", processRecId)) == 0; i++)
                Thread.Sleep(500);
            return host;
        }

        /// <summary>Stops the service with SIGTERM, as README says; true when it has ended and
        /// mono-service has removed its lock file.</summary>
        public static bool Stop(Process host)
        {
            Process.Start("kill", "-TERM " + host.Id).WaitForExit();
            return host.WaitForExit(20000) && !File.Exists(Path.Combine(Path.GetTempPath(), "timecheck-test-service", "service.lock"));
        }

        /// <summary>Runs the cycle that the service's timer runs.</summary>
        public static TimeCheckDataProcessService Cycle()
        {
            TimeCheckDataProcessService service = new TimeCheckDataProcessService();
            service.ProcessData();
            return service;
        }
    }
}
