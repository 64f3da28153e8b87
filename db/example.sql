-- Example data: one company with one office, a fixed-hours and a flexible-hours shift, three
-- employees (the third never punches), a weekly off, a holiday, a leave and a week of punches.
-- Dates count back from today, so the processing window is always the last seven days and today.
SET @d = CURDATE();

INSERT INTO TA_Tbl_Level (Level_Id, Level_Name, Parent_Id) VALUES (1, 'Example Company', NULL), (2, 'Head Office', 1);
INSERT INTO TA_Tbl_MonthClosure (CompanyId, Month_EndDate) VALUES (1, @d - INTERVAL 8 DAY);
INSERT INTO TA_Tbl_YearSettings (Year_FromDate, Year_ToDate) VALUES (MAKEDATE(YEAR(@d) - 1, 1), MAKEDATE(YEAR(@d) + 1, 1) - INTERVAL 1 DAY);

INSERT INTO TA_Tbl_Shift (Shift_Id, Shift_Name, Shift_StartTime, Shift_EndTime, Shift_TotalWorkingHours, Shift_FirstHalf_EndTime,
    Shift_SecondHalf_StartTime, Shift_FirstHalfWorkingHours, Shift_SecondHalfWorkingHours, Shift_BreakStartTime2, Shift_BreakEndTime2,
    Shift_GraceInTime, Shift_GraceOutTime, Shift_WorkingDay_OverTime, Shift_MinTimeOT, Shift_MaxTimeOT)
VALUES (1, 'General', '09:00 AM', '06:00 PM', '08:00', '01:00 PM', '02:00 PM', '04:00', '04:00', '01:00 PM', '02:00 PM', '00:10', '00:00', 1, '00:30', '03:00'),
       (2, 'Flexible', '09:00 AM', '06:00 PM', '08:00', '01:00 PM', '02:00 PM', '04:00', '04:00', '01:00 PM', '02:00 PM', '00:10', '00:00', 1, '00:30', '03:00');

INSERT INTO TA_Tbl_BasicShiftSettings (LevelId, AfterShiftTime, DefinedWorkhrs, OverTimeStatus, WeekOffOverTime, HolidayOverTime,
    HolidayOnWeeklyOff, FlexibleHours, LateEntryCalc, EarlyOutCalc)
VALUES (1, 1, 1, 'Approved', 1, 2, 'WeeklyOff', 2, 1, 1);

INSERT INTO TA_Tbl_Employee (Employee_Id, Employee_Code_Id, Employee_Name, LevelId, OT_Eligible, IsEmployeewiseFlexiHours)
VALUES (1, 'E001', 'Fixed Hours', 2, 1, 0), (2, 'E002', 'Flexible Hours', 2, 1, 1), (3, 'E003', 'No Punches', 2, 0, 0);
INSERT INTO TA_Tbl_ShiftRoster (Employee_Id, Shift_Id, Roster_FromDate, Roster_ToDate)
VALUES (1, 1, @d - INTERVAL 30 DAY, @d), (2, 2, @d - INTERVAL 30 DAY, @d), (3, 1, @d - INTERVAL 30 DAY, @d);

INSERT INTO TA_Tbl_WeeklyOff (LevelId, WeekOff_Day) VALUES (2, DAYNAME(@d - INTERVAL 5 DAY));
INSERT INTO TA_Tbl_Holiday (Holiday_Id, Holiday_Name, Holiday_Date) VALUES (1, 'Example Holiday', @d - INTERVAL 3 DAY);
INSERT INTO TA_Tbl_HolidayLevels (Holiday_Id, LevelId) VALUES (1, 2);
INSERT INTO TA_Tbl_LeaveType (LeaveType_Id, LeaveType) VALUES (1, 'CL');
INSERT INTO TA_Tbl_LeaveApplication (Employee_Code_Id, Type, LeaveType_id, Leave_FromDate, Leave_ToDate, Leave_SessionFrom, Leave_SessionTo)
VALUES ('E001', 'Leave', 1, @d - INTERVAL 2 DAY, @d - INTERVAL 2 DAY, 'First half', 'Second half');

-- E001: on time with overtime, late in and early out, one punch only; E002: a long and a short flexible day.
INSERT INTO TA_Tbl_ClockDetails (Clk_EmpId, Clk_Date, Clk_InDate, Clk_InTime, Clk_OutDate, Clk_OutTime, Clk_InPunchType, Clk_OutPunchType)
VALUES ('E001', @d - INTERVAL 7 DAY, @d - INTERVAL 7 DAY, '09:05', @d - INTERVAL 7 DAY, '19:30', 'In', 'Out'),
       ('E001', @d - INTERVAL 6 DAY, @d - INTERVAL 6 DAY, '09:25', @d - INTERVAL 6 DAY, '17:00', 'In', 'Out'),
       ('E001', @d - INTERVAL 4 DAY, @d - INTERVAL 4 DAY, '09:00', NULL, NULL, 'In', NULL),
       ('E002', @d - INTERVAL 7 DAY, @d - INTERVAL 7 DAY, '10:00', @d - INTERVAL 7 DAY, '18:30', 'In', 'Out'),
       ('E002', @d - INTERVAL 6 DAY, @d - INTERVAL 6 DAY, '10:00', @d - INTERVAL 6 DAY, '14:30', 'In', 'Out');
