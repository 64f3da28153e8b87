/*
 * Tests the processing cycle against a live database. Each test lays out rows with Db and runs one
 * cycle with Db.Cycle, which calls ProcessData directly instead of waiting for the timer. It then
 * reads back TA_Tbl_ProcessedData and the other tables the cycle writes. Db.Reset(start) writes a
 * month closure ending the day before start, so the cycle's window runs from start to today. Tests
 * that change a setting and look again first set ProcessFlag back to 0, so that the next cycle
 * works the rows out again.
 */
using System;
using System.Configuration;
using System.Data;
using System.Globalization;
using System.IO;
using System.Threading;
using Xunit;

namespace TimecheckDataProcess.Tests
{
    public class ProcessingTests
    {
        /// <summary>
        /// Yesterday: after Db.Reset(Day) the window holds two dates, Day and today.
        /// </summary>
        static readonly DateTime Day = Db.Today.AddDays(-1);

        [Fact]
        public void PreparationStoresWindowGathersLevelsInsertsMissedOutRowsAndMarksBonusLeave()
        {
            Db.Reset(Day);
            // Branch 3 hangs under Office 2, which hangs under the company, while level 9 is a
            // root of its own outside company 1.
            Db.Scalar("INSERT INTO TA_Tbl_Level (Level_Id, Level_Name, Parent_Id) VALUES (3, 'Branch', 2), (9, 'Other Company', NULL)");
            Db.Employee("E1", 3);
            Db.Employee("X1", 9);
            // A waiting row of a closed month keeps its bonus-leave status: it is outside the window.
            DateTime closed = Day.AddDays(-3);
            // Employee_Id 1 is E1's, because E1 is the first employee inserted after TRUNCATE has
            // restarted the numbering.
            Db.Scalar("INSERT INTO TA_Tbl_ProcessedData (Employee_Id, Employee_Code_Id, ProcessDate) VALUES (1, 'E1', ?)", closed);
            Db.Scalar("INSERT INTO TA_Tbl_BonusLeave (Employee_Code_Id, BonusLeave_Date) VALUES ('E1', ?)", closed);

            // Db.Cycle builds a new service and calls ProcessData once on the test thread.
            Db.Cycle();

            DataRow window = Db.Row("SELECT * FROM TA_Tbl_TempProcessDate");
            // FromDate is the month end plus one day: Reset wrote Day minus one, so the window
            // starts at Day.
            Assert.Equal(Day, window["FromDate"]);
            Assert.Equal(Db.Today, window["ToDate"]);
            // Company 1, Office 2 and Branch 3 form the chain under the company, which gives three
            // rows.
            Assert.Equal(3L, Db.Scalar("SELECT COUNT(*) FROM TA_Tbl_TempCompanyDetails WHERE LevelId IN (1, 2, 3)"));
            Assert.Equal(0L, Db.Scalar("SELECT COUNT(*) FROM TA_Tbl_TempCompanyDetails WHERE LevelId = 9"));
            // E1 has no punch, so the missed-out step gives it a row for Day, which is worked out
            // as Absent.
            Assert.Equal("Absent", Db.Processed("E1", Day)["Attendance"]);
            Assert.Equal(1, Db.Processed("E1", Db.Today)["ProcessFlag"]);
            // X1's level is not in the company's tree, so no row is made for it.
            Assert.Null(Db.Processed("X1", Day));
            Assert.Equal("BL", Db.Processed("E1", closed)["Status"]);
            Assert.Equal(0, Db.Processed("E1", closed)["ProcessFlag"]);
        }

        [Fact]
        public void WindowStartsAfterDefaultMonthClosureDateWhenNoMonthIsClosed()
        {
            Db.Reset(Day);
            // With no closure row for the company, the window start comes from the
            // DefaultMonthClosureDate setting.
            Db.Scalar("DELETE FROM TA_Tbl_MonthClosure");

            Db.Cycle();

            // DateTime.Parse reads the setting under the test thread's culture, so the setting
            // must be in a form that culture reads.
            Assert.Equal(DateTime.Parse(ConfigurationManager.AppSettings["DefaultMonthClosureDate"]).AddDays(1), Db.Row("SELECT * FROM TA_Tbl_TempProcessDate")["FromDate"]);
        }

        [Fact]
        public void FixedHoursDayWithBothPunches()
        {
            // The window starts the day before Day, so both punched dates are worked out.
            Db.Reset(Day.AddDays(-1));
            Db.Employee("E1");
            Db.Punch("E1", Day.AddDays(-1), "09:08", "18:00");
            Db.Punch("E1", Day, "09:25", "17:00");

            Db.Cycle();

            DataRow row = Db.Processed("E1", Day);
            Assert.Equal(1, row["ProcessFlag"]);
            // Punch times come back as h:mm tt with no leading zero, while Shift_StartTime keeps
            // the shift's stored 09:00 AM.
            Assert.Equal("9:25 AM", row["InTime"]);
            Assert.Equal("5:00 PM", row["OutTime"]);
            // Lateness counts from the 09:00 shift start, not from the end of the 10-minute grace:
            // 09:25 − 09:00 = 25 minutes.
            Assert.Equal("00:25", row["LateIn"]);
            Assert.Equal(25m, row["LateInMins"]);
            Assert.Equal("01:00", row["EarlyOut"]);
            // The shift ends at 18:00 and the out punch is at 17:00, so the employee left 60
            // minutes early.
            Assert.Equal(60m, row["EarlyOutMins"]);
            // 09:25 to 17:00 is 7:35, less the 01:00 PM–02:00 PM lunch, which gives 6:35.
            Assert.Equal("06:35", row["HrsWork"]);
            Assert.Equal("Present", row["Attendance"]);
            Assert.Equal("Present", row["FNAttendanceCode"]);
            Assert.Equal("Present", row["ANAttendanceCode"]);
            Assert.Equal(1m, row["TotalDays"]);
            Assert.Equal("09:00 AM", row["Shift_StartTime"]);
            // Inside the grace time the day is not late.
            row = Db.Processed("E1", Day.AddDays(-1));
            Assert.Equal("00:00", row["LateIn"]);
            // 09:08 to 18:00 is 8:52, less the hour's lunch, which gives 7:52.
            Assert.Equal("07:52", row["HrsWork"]);
        }

        [Fact]
        public void FlexibleHoursDayWithBothPunches()
        {
            Db.Reset(Day);
            Db.Employee("F1", flexible: true);
            // 10:00 to 18:30 is 8:30 with no lunch taken off, and both halves are present even
            // though the day starts an hour after the shift.
            Db.Punch("F1", Day, "10:00", "18:30");

            Db.Cycle();

            DataRow row = Db.Processed("F1", Day);
            Assert.Equal("08:30", row["HrsWork"]);
            Assert.Equal("Present", row["FNAttendanceCode"]);
            Assert.Equal("Present", row["ANAttendanceCode"]);
            Assert.Equal(1, row["ProcessFlag"]);
        }

        [Fact]
        public void FlexibleHoursRulesShortDayAndCompanyWideFlag()
        {
            // Reset leaves FlexibleHours at 2 and IsHalfDayAttendance unset, so in the first cycle
            // only F1, whose own flag is set, takes the flexible calculation.
            Db.Reset(Day.AddDays(-1));
            Db.Employee("F1", flexible: true);
            Db.Employee("E1");
            Db.Punch("F1", Day.AddDays(-1), "10:00", "14:30");
            Db.Punch("E1", Day.AddDays(-1), "09:25", "17:00");
            Db.Punch("F1", Day, "10:00", "14:30");
            Db.Cycle();
            // Without half-day attendance, 4:30 of flexible work marks both halves absent.
            Assert.Equal("Absent", Db.Processed("F1", Day.AddDays(-1))["FNAttendanceCode"]);
            Assert.Equal("Absent", Db.Processed("F1", Day.AddDays(-1))["ANAttendanceCode"]);
            // The fixed-hours calculation takes the lunch break off; the flexible one does not.
            Assert.Equal("06:35", Db.Processed("E1", Day.AddDays(-1))["HrsWork"]);

            // FlexibleHours 1 moves every employee to the flexible calculation, and half-day
            // attendance lets a short day keep one half.
            Db.Scalar("UPDATE TA_Tbl_BasicShiftSettings SET IsHalfDayAttendance = 1, FlexibleHours = 1");
            // The first cycle set each row's ProcessFlag to 1; setting it back to 0 makes the next
            // cycle work the rows out again.
            Db.Scalar("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0");
            Db.Cycle();
            Assert.Equal("Present", Db.Processed("F1", Day)["FNAttendanceCode"]);
            // With half-day attendance, the same 4:30 day gives a present forenoon and an absent
            // afternoon.
            Assert.Equal("Absent", Db.Processed("F1", Day)["ANAttendanceCode"]);
            // E1 is not flexible by its own flag, yet its lunch hour is now kept: 09:25 to 17:00
            // is 7:35.
            Assert.Equal("07:35", Db.Processed("E1", Day.AddDays(-1))["HrsWork"]);
        }

        [Fact]
        public void OnePunchOnly()
        {
            Db.Reset(Day.AddDays(-1));
            // Level 3 sits under the company and has Day as a holiday; F1 is the only employee on
            // it.
            Db.Scalar("INSERT INTO TA_Tbl_Level (Level_Id, Level_Name, Parent_Id) VALUES (3, 'Holiday Today', 1)");
            Db.Scalar("INSERT INTO TA_Tbl_Holiday (Holiday_Id, Holiday_Name, Holiday_Date) VALUES (1, 'Festival', ?)", Day);
            Db.Scalar("INSERT INTO TA_Tbl_HolidayLevels (Holiday_Id, LevelId) VALUES (1, 3)");
            Db.Employee("E1");
            Db.Employee("F1", 3, flexible: true);
            // A null time leaves that punch out: E1 has only an in punch on one day and only an
            // out punch on the next.
            Db.Punch("E1", Day.AddDays(-1), "09:30", null);
            Db.Punch("E1", Day, null, "18:00");
            Db.Punch("F1", Day, "09:00", null);

            Db.Cycle();

            DataRow row = Db.Processed("E1", Day.AddDays(-1));
            Assert.Equal("9:30 AM", row["InTime"]);
            // Lateness is still counted from a lone in punch: 09:30 − 09:00 = 30 minutes.
            Assert.Equal("00:30", row["LateIn"]);
            Assert.Equal(DBNull.Value, row["OutTime"]);
            Assert.Equal(DBNull.Value, row["Outdate"]);
            // Without an out punch, hours worked stay unwritten rather than becoming 00:00.
            Assert.Equal(DBNull.Value, row["HrsWork"]);
            // The in punch alone makes the forenoon present and the missing out punch leaves the
            // afternoon absent; the next day mirrors this.
            Assert.Equal("Present", row["FNAttendanceCode"]);
            Assert.Equal("Absent", row["ANAttendanceCode"]);
            row = Db.Processed("E1", Day);
            Assert.Equal(DBNull.Value, row["InTime"]);
            Assert.Equal("6:00 PM", row["OutTime"]);
            Assert.Equal("Absent", row["FNAttendanceCode"]);
            Assert.Equal("Present", row["ANAttendanceCode"]);
            // A holiday has no shift hours to expect.
            Assert.Equal("00:00", Db.Processed("F1", Day)["WorkHrs"]);
        }

        [Fact]
        public void NoPunchDays()
        {
            Db.Reset(Day);
            // Level 3 gets Day's weekday as its weekly off and level 4 gets Day as a holiday; the
            // other employees stay on Office 2 with an ordinary working day.
            Db.Scalar("INSERT INTO TA_Tbl_Level (Level_Id, Level_Name, Parent_Id) VALUES (3, 'Off Today', 1), (4, 'Holiday Today', 1)");
            // DayOfWeek.ToString gives the English day name, such as Monday, whatever the culture.
            Db.Scalar("INSERT INTO TA_Tbl_WeeklyOff (LevelId, WeekOff_Day) VALUES (3, ?)", Day.DayOfWeek.ToString());
            Db.Scalar("INSERT INTO TA_Tbl_Holiday (Holiday_Id, Holiday_Name, Holiday_Date) VALUES (1, 'Festival', ?)", Day);
            Db.Scalar("INSERT INTO TA_Tbl_HolidayLevels (Holiday_Id, LevelId) VALUES (1, 4)");
            Db.Scalar("INSERT INTO TA_Tbl_LeaveType (LeaveType_Id, LeaveType) VALUES (1, 'CL')");
            foreach (string code in new[] { "ABS", "ADD", "FULL", "HALF" })
                Db.Employee(code);
            Db.Employee("FADD", flexible: true);
            Db.Employee("FTWO", flexible: true);
            Db.Employee("OFF", 3);
            Db.Employee("PERM");
            Db.Employee("HOL", 4);
            // PERM has a one-hour permission from 09:00 to 10:00 on Day and no punches.
            Db.Scalar("INSERT INTO TA_Tbl_Permission (Employee_Code_Id, Permission_FromTime, Permission_ToTime, No_Of_Hours) VALUES ('PERM', ?, ?, '01:00')",
                Day.AddHours(9), Day.AddHours(10));
            string[] weeks = { "First Week", "Second Week", "Third Week", "Fourth Week", "Fifth Week" };
            foreach (string code in new[] { "ADD", "FADD" })
                Db.Scalar("INSERT INTO TA_Tbl_AdditionalWeekOff VALUES (?, ?, ?)", code, Day.DayOfWeek.ToString(), weeks[(Day.Day - 1) / 7]);
            // FULL has leave for both halves and HALF for the first half only; FTWO has leave in
            // the first half and LOP, with LeaveType_id 0, in the second.
            Db.Scalar("INSERT INTO TA_Tbl_LeaveApplication (Employee_Code_Id, Type, LeaveType_id, Leave_FromDate, Leave_ToDate, Leave_SessionFrom, Leave_SessionTo) " +
                "VALUES ('FULL', 'Leave', 1, ?, ?, 'First half', 'Second half'), ('HALF', 'Leave', 1, ?, ?, 'First half', 'First half'), " +
                "('FTWO', 'Leave', 1, ?, ?, 'First half', 'First half'), ('FTWO', 'LOP', 0, ?, ?, 'Second half', 'Second half')", Day, Day, Day, Day, Day, Day, Day, Day);

            Db.Cycle();

            Assert.Equal("Absent", Db.Processed("ABS", Day)["Attendance"]);
            Assert.Equal("Weekly Off", Db.Processed("OFF", Day)["Attendance"]);
            // A weekly-off row carries Shift_Id −1 instead of the rostered shift 1.
            Assert.Equal(-1, Db.Processed("OFF", Day)["Shift_Id"]);
            // ADD's additional week off matches both Day's weekday and Day's week of the month.
            Assert.Equal("Weekly Off", Db.Processed("ADD", Day)["ANAttendanceCode"]);
            Assert.Equal("Weekly Off", Db.Processed("FADD", Day)["Attendance"]);
            // HOL's level has Day as a holiday, so its forenoon is a holiday even with no punches.
            Assert.Equal("Holiday", Db.Processed("HOL", Day)["FNAttendanceCode"]);
            // The permission of the employee worked out before does not carry over.
            Assert.Equal("01:00", Db.Processed("PERM", Day)["PermissionHrs"]);
            Assert.Equal("00:00", Db.Processed("HOL", Day)["PermissionHrs"]);
            // Each leave row of the date is read: the flexible-hours day ends with the last one's category.
            Assert.Equal("LOP", Db.Processed("FTWO", Day)["Attendance"]);
            DataRow full = Db.Processed("FULL", Day);
            Assert.Equal("CL", full["FNAttendanceCode"]);
            Assert.Equal("CL", full["ANAttendanceCode"]);
            // Leave for both halves counts as a whole day, so TotalDays is 1.
            Assert.Equal(1m, full["TotalDays"]);
            DataRow half = Db.Processed("HALF", Day);
            Assert.Equal("CL", half["FNAttendanceCode"]);
            Assert.Equal("Absent", half["ANAttendanceCode"]);
            // Leave in the first half and no punch in the second give 0.5, counted for the leave
            // half.
            Assert.Equal(0.5m, half["TotalDays"]);

            // Under a day-first culture the first Monday of December 2026 is still the 7th.
            Db.Scalar("INSERT INTO TA_Tbl_AdditionalWeekOff VALUES ('GB', 'Monday', 'First Week')");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");
            try
            {
                // A result of 1 means the date matches GB's row. The culture is changed on this
                // thread only and put back in finally, so later code in the run is unaffected.
                Assert.Equal(1, new TimeCheckDataProcessService().CheckAdditionalWeekOff(new DateTime(2026, 12, 7), "GB"));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OvertimeOnHolidayWeeklyOffAndWorkingDay()
        {
            // The window starts three days before Day and covers a holiday, a weekly off and then
            // two working days.
            DateTime start = Day.AddDays(-3);
            Db.Reset(start);
            Db.Scalar("INSERT INTO TA_Tbl_Holiday (Holiday_Id, Holiday_Name, Holiday_Date) VALUES (1, 'Festival', ?)", start);
            Db.Scalar("INSERT INTO TA_Tbl_HolidayLevels (Holiday_Id, LevelId) VALUES (1, 2)");
            Db.Scalar("INSERT INTO TA_Tbl_WeeklyOff (LevelId, WeekOff_Day) VALUES (2, ?)", start.AddDays(1).DayOfWeek.ToString());
            // Two special overtime windows, 12:00–13:00 and 20:00–06:00; the second runs past
            // midnight.
            Db.Scalar("INSERT INTO TA_Tbl_SpecialOTSettings (CompanyId, Special1_FromTime, Special1_ToTime, Special2_FromTime, Special2_ToTime) VALUES (1, '12:00', '13:00', '20:00', '06:00')");
            Db.Employee("E1");
            Db.Employee("F1", flexible: true);
            Db.Punch("F1", start.AddDays(3), "09:00", "22:30");
            Db.Punch("E1", start, "09:00", "13:00");
            Db.Punch("E1", start.AddDays(1), "09:00", "10:50");
            Db.Punch("E1", start.AddDays(2), "09:00", "19:30");
            Db.Punch("E1", start.AddDays(3), "09:00", "22:30");

            Db.Cycle();

            DataRow holiday = Db.Processed("E1", start);
            Assert.Equal("Holiday", holiday["FNAttendanceCode"]);
            // 4 hours were worked: 3 outside the 12:00–13:00 window and 1 inside it. Each part is
            // doubled by Reset's HolidayOverTime 2, giving 06:00 and 02:00 (120 minutes).
            Assert.Equal("06:00", holiday["HolOT"]);
            Assert.Equal("02:00", holiday["SPEC_HOLOT1"]);
            Assert.Equal(120m, holiday["SPEC_HOLOTMins1"]);
            DataRow weeklyOff = Db.Processed("E1", start.AddDays(1));
            // 09:00 to 10:50 is 110 minutes, which at WeekOffOverTime 1 gives 01:50.
            Assert.Equal("01:50", weeklyOff["OffOT"]);
            Assert.Equal(110m, weeklyOff["OtMins"]);
            // 90 minutes beyond the shift, 60 of them inside the first special window.
            DataRow working = Db.Processed("E1", start.AddDays(2));
            Assert.Equal("00:30", working["NormOT"]);
            Assert.Equal("01:00", working["SPEC_NormOT1"]);
            // The status comes from the company's OverTimeStatus, which Reset sets to Approved.
            Assert.Equal("Approved", working["OvertimeStatus"]);
            // 270 minutes beyond the shift stop at Shift_MaxTimeOT's 180, all inside the windows.
            working = Db.Processed("E1", start.AddDays(3));
            Assert.Equal("00:00", working["NormOT"]);
            Assert.Equal("01:00", working["SPEC_NormOT1"]);
            Assert.Equal("02:00", working["SPEC_NormOT2"]);

            // Rounded by the slab that holds the minutes.
            Db.Scalar("UPDATE TA_Tbl_BasicShiftSettings SET IsOTRoundOff = 1");
            // The slab belongs to ShiftSettings_Id 1, the one basic settings row. The weekly off's
            // 110 minutes fall in 90–119 and round to 90, so OffOT becomes 01:30.
            Db.Scalar("INSERT INTO TA_Tbl_OTRoundOffSlab (ShiftSettings_Id, FromMins, ToMins, RoundedOff) VALUES (1, 90, 119, 90)");
            Db.Scalar("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0");
            Db.Cycle();
            Assert.Equal("01:30", Db.Processed("E1", start.AddDays(1))["OffOT"]);

            // Without defined work hours the time past the shift end is the overtime.
            Db.Scalar("UPDATE TA_Tbl_BasicShiftSettings SET DefinedWorkhrs = 0");
            Db.Scalar("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0");
            Db.Cycle();
            working = Db.Processed("E1", start.AddDays(2));
            // 18:00 to 19:30 is 90 minutes past the shift end, split into 30 normal and 60 special
            // minutes, as with defined hours.
            Assert.Equal("01:30", working["HrsExtra"]);
            Assert.Equal("00:30", working["NormOT"]);
            Assert.Equal("01:00", working["SPEC_NormOT1"]);

            // A shift without a maximum does not cap the overtime.
            Db.Scalar("UPDATE TA_Tbl_BasicShiftSettings SET DefinedWorkhrs = 1");
            Db.Scalar("UPDATE TA_Tbl_Shift SET Shift_MaxTimeOT = '00:00'");
            Db.Scalar("UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 0");
            Db.Cycle();
            working = Db.Processed("E1", start.AddDays(3));
            // With no cap, the 270 minutes past 18:00 split into 60 normal, 60 in the first window
            // and 150 in the second, from 20:00 to 22:30.
            Assert.Equal("01:00", working["NormOT"]);
            Assert.Equal("02:30", working["SPEC_NormOT2"]);
            // F1 works 09:00 to 22:30, which is 13:30; against the shift's 08:00 total working
            // hours this leaves 05:30 of normal overtime.
            Assert.Equal("05:30", Db.Processed("F1", start.AddDays(3))["NormOT"]);
        }

        [Fact]
        public void ShiftsPastMidnight()
        {
            Db.Reset(Day.AddDays(-1));
            // Shift 2 runs from 10:00 PM to 06:00 AM; shift 3 starts and ends at 09:00 AM and is
            // flagged as a 24-hour shift.
            Db.Scalar("INSERT INTO TA_Tbl_Shift (Shift_Id, Shift_Name, Shift_StartTime, Shift_EndTime, Shift_TotalWorkingHours, Shift_FirstHalf_EndTime, " +
                "Shift_SecondHalf_StartTime, Shift_FirstHalfWorkingHours, Shift_SecondHalfWorkingHours, Shift_GraceInTime, Shift_GraceOutTime, `24HrsShift`) " +
                "VALUES (2, 'Night', '10:00 PM', '06:00 AM', '08:00', '02:00 AM', '02:00 AM', '04:00', '04:00', '00:10', '00:00', 0), " +
                "(3, 'Whole day', '09:00 AM', '09:00 AM', '00:00', '09:00 PM', '09:00 PM', '12:00', '12:00', '00:10', '00:00', 1)");
            // On Day minus one, level 2 takes shift 2 with a 04:00 AM closing time.
            Db.Scalar("INSERT INTO TA_Tbl_TemWeekday (TempWeekday_Id, TempWeekday_FromDate, TempWeekday_ToDate, ClosingTime, ShiftId) VALUES (1, ?, ?, '04:00 AM', '2')", Day.AddDays(-1), Day.AddDays(-1));
            Db.Scalar("INSERT INTO Ta_Tbl_Temporary_WeeklyOff_Levels (TempWeekday_Id, LevelId) VALUES (1, 2)");
            foreach (string code in new[] { "N1", "N2", "W1", "W2" })
                Db.Employee(code, flexible: code.EndsWith("2"));
            // N1 and N2, inserted first, get Employee_Id 1 and 2 and the night shift, and W1 and
            // W2 get the whole-day shift; the employees whose codes end in 2 are flexible.
            Db.Scalar("UPDATE TA_Tbl_ShiftRoster SET Shift_Id = IF(Employee_Id < 3, 2, 3)");
            // outDays 1 puts the out punch on the next date.
            Db.Punch("N1", Day.AddDays(-1), "22:00", "03:00", 1);
            Db.Punch("N2", Day.AddDays(-1), "22:00", "03:00", 1);
            Db.Punch("W1", Day.AddDays(-1), "09:00", "09:00", 1);
            Db.Punch("W2", Day.AddDays(-1), "09:00", "09:00", 1);

            Db.Cycle();

            // The day closes at 04:00 AM, the next morning: leaving at 03:00 is an hour early.
            Assert.Equal("01:00", Db.Processed("N1", Day.AddDays(-1))["EarlyOut"]);
            Assert.Equal("01:00", Db.Processed("N2", Day.AddDays(-1))["EarlyOut"]);
            // A whole 24-hour shift worked is written, in both calculations.
            Assert.Equal("24:00", Db.Processed("W1", Day.AddDays(-1))["HrsWork"]);
            Assert.Equal("24:00", Db.Processed("W2", Day.AddDays(-1))["HrsWork"]);
        }

        [Fact]
        public void PermissionOnAWorkedDay()
        {
            Db.Reset(Day);
            Db.Employee("E1");
            Db.Scalar("INSERT INTO TA_Tbl_Permission (Employee_Code_Id, Permission_FromTime, Permission_ToTime, No_Of_Hours) VALUES ('E1', ?, ?, '01:00')",
                Day.AddHours(9), Day.AddHours(10));
            // E1's one-hour permission covers 09:00–10:00, and E1 arrives at 10:15.
            Db.Punch("E1", Day, "10:15", "18:00");
            // Without No_Of_Hours, a permission to the shift end: work counts up to its start.
            Db.Employee("E2");
            Db.Scalar("INSERT INTO TA_Tbl_Permission (Employee_Code_Id, Permission_FromTime, Permission_ToTime) VALUES ('E2', ?, ?)",
                Day.AddHours(16), Day.AddHours(18));
            Db.Punch("E2", Day, "09:00", "18:10");

            Db.Cycle();

            DataRow row = Db.Processed("E1", Day);
            Assert.Equal("01:00", row["PermissionHrs"]);
            Assert.Equal(60m, row["PermissionHrsInMins"]);
            // Lateness counts from the permission's end: 10:15 − 10:00 = 15 minutes, not 75
            // minutes from the shift start.
            Assert.Equal("00:15", row["LateIn"]);
            // 09:00 to the 16:00 permission start is 7 hours; less the lunch hour, that is 06:00,
            // and the 10 minutes after 18:00 add nothing.
            Assert.Equal("06:00", Db.Processed("E2", Day)["HrsWork"]);
        }

        [Fact]
        public void LateInRuleTurnsForenoonAbsentAtTheAllowedCount()
        {
            Db.Reset(Day.AddDays(-1));
            // The company allows 2 late-in days.
            Db.Scalar("INSERT INTO TA_Tbl_LateInRule (CompanyId, AllowedLateInDays) VALUES (1, 2)");
            Db.Employee("E1");
            // 09:30 is past the 10-minute grace on both days.
            Db.Punch("E1", Day.AddDays(-1), "09:30", "18:00");
            Db.Punch("E1", Day, "09:30", "18:00");

            Db.Cycle();

            Assert.Equal("Present", Db.Processed("E1", Day.AddDays(-1))["FNAttendanceCode"]);
            DataRow row = Db.Processed("E1", Day);
            // On the second late day the forenoon is absent, which leaves 0.5 of a day.
            Assert.Equal("Absent", row["FNAttendanceCode"]);
            Assert.Equal(0.5m, row["TotalDays"]);
        }

        [Fact]
        public void OffDayBetweenTwoAbsentDaysBecomesAbsent()
        {
            Db.Reset(Day.AddDays(-1));
            Db.Scalar("INSERT INTO TA_Tbl_OffDayRule (CompanyId, MarkAbsentBetweenAbsents) VALUES (1, 1)");
            // Day is Office 2's weekly off. E1 has no punches on any date of the window, so Day
            // lies between two absent days.
            Db.Scalar("INSERT INTO TA_Tbl_WeeklyOff (LevelId, WeekOff_Day) VALUES (2, ?)", Day.DayOfWeek.ToString());
            Db.Employee("E1");

            Db.Cycle();

            Assert.Equal("Absent", Db.Processed("E1", Day)["Attendance"]);
        }

        [Fact]
        public void AllowanceForAFullPresentDay()
        {
            Db.Reset(Day);
            // Shift 1 carries an allowance of 50.
            Db.Scalar("INSERT INTO TA_Tbl_ShiftAllowance (Shift_Id, Allowance_Name, Amount) VALUES (1, 'Shift allowance', 50)");
            Db.Employee("E1");
            Db.Employee("E2");
            Db.Punch("E1", Day, "09:00", "18:00");
            // E2 leaves an hour before the 18:00 shift end.
            Db.Punch("E2", Day, "09:00", "17:00");

            Db.Cycle();

            Assert.Equal(50m, Db.Scalar("SELECT Amount FROM TA_Tbl_EmployeeAllowance WHERE Employee_Code_Id = 'E1' AND Allowance_Date = ?", Day));
            // Because E2 left early, it gets no allowance row at all.
            Assert.Null(Db.Scalar("SELECT Amount FROM TA_Tbl_EmployeeAllowance WHERE Employee_Code_Id = 'E2'"));
        }

        [Fact]
        public void FailingRowIsMarkedAndLogged()
        {
            Db.Reset(Day);
            Db.Employee("E1");
            // Permission hours that are not a time of day.
            Db.Scalar("INSERT INTO TA_Tbl_Permission (Employee_Code_Id, Permission_FromTime, Permission_ToTime, No_Of_Hours) VALUES ('E1', ?, ?, 'one')",
                Day.AddHours(12), Day.AddHours(13));
            Db.Punch("E1", Day, "09:00", "18:00");

            Db.Cycle();

            DataRow row = Db.Processed("E1", Day);
            // ProcessFlag 2 marks a row whose calculation failed, and the error message is kept on
            // the row.
            Assert.Equal(2, row["ProcessFlag"]);
            Assert.NotEmpty((string)row["ErrorMessage"]);
            // The log files are under the folder that Db's static constructor gives to
            // MONO_EVENTLOG_TYPE. The text checked names the row, which ProcessData's own
            // cycle-level message does not, so the entry comes from the row's calculation.
            Assert.Contains(Directory.GetFiles(Path.Combine(Db.EventLogFolder, "Application"), "*", SearchOption.AllDirectories),
                file => File.ReadAllText(file).Contains("ProcessRecID : " + row["Process_Rec_ID"] + ";"));
        }

        [Fact]
        public void NoPageIsLicensed()
        {
            // Runs without Db.Reset, on whatever rows the previous test left; 0 means page 1 is
            // not licensed.
            Assert.Equal(0, new TimeCheckDataProcessService().CheckPageExistsInLicense(1));
        }
    }
}
