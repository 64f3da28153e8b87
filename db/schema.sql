-- Tables of the TimeCheck data process service (MariaDB, standing in for SQL Server).
-- Times of day are 'hh:mm tt' text and durations 'HH:mm' text, as the service parses them;
-- the columns that the service's UPDATE texts fill are text or DECIMAL for the same reason.

CREATE TABLE TA_Tbl_Level (
    Level_Id INT PRIMARY KEY,
    Level_Name VARCHAR(100) NOT NULL,
    Parent_Id INT NULL -- NULL for a company (root level)
);

CREATE TABLE TA_Tbl_Employee (
    Employee_Id INT AUTO_INCREMENT PRIMARY KEY,
    Employee_Code_Id VARCHAR(50) NOT NULL UNIQUE, -- the swipe card number
    Employee_Name VARCHAR(100) NOT NULL,
    LevelId INT NOT NULL,
    OT_Eligible BOOLEAN NOT NULL DEFAULT 0,
    CompOff_Eligible BOOLEAN NOT NULL DEFAULT 0,
    IsEmployeewiseFlexiHours BOOLEAN NOT NULL DEFAULT 0,
    IsActive BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE TA_Tbl_Shift (
    Shift_Id INT AUTO_INCREMENT PRIMARY KEY,
    Shift_Name VARCHAR(100) NOT NULL,
    Shift_StartTime VARCHAR(10),
    Shift_EndTime VARCHAR(10),
    Shift_TotalWorkingHours VARCHAR(5),
    Shift_FirstHalf_EndTime VARCHAR(10),
    Shift_SecondHalf_StartTime VARCHAR(10),
    Shift_FirstHalfWorkingHours VARCHAR(5),
    Shift_SecondHalfWorkingHours VARCHAR(5),
    Shift_BreakStartTime1 VARCHAR(10), Shift_BreakEndTime1 VARCHAR(10),
    Shift_BreakStartTime2 VARCHAR(10), Shift_BreakEndTime2 VARCHAR(10), -- the lunch break
    Shift_BreakStartTime3 VARCHAR(10), Shift_BreakEndTime3 VARCHAR(10),
    Shift_GraceInTime VARCHAR(5),
    Shift_GraceOutTime VARCHAR(5),
    Shift_WorkingDay_OverTime DECIMAL(5,2) NOT NULL DEFAULT 0,
    Shift_MinTimeOT VARCHAR(5),
    Shift_MaxTimeOT VARCHAR(5),
    ShiftType BOOLEAN NOT NULL DEFAULT 1,
    isStraightShift BOOLEAN NOT NULL DEFAULT 0,
    BreakMins DECIMAL(6,2) NOT NULL DEFAULT 0,
    `24HrsShift` BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE TA_Tbl_ShiftRoster (
    Roster_Id INT AUTO_INCREMENT PRIMARY KEY,
    Employee_Id INT NOT NULL,
    Shift_Id INT NOT NULL,
    Roster_FromDate DATE NOT NULL,
    Roster_ToDate DATE NOT NULL
);

CREATE TABLE TA_Tbl_WeeklyOff (
    LevelId INT NOT NULL,
    WeekOff_Day VARCHAR(10) NOT NULL -- 'Sunday' … 'Saturday'
);

CREATE TABLE TA_Tbl_AdditionalWeekOff (
    Employee_Code_Id VARCHAR(50) NOT NULL,
    Addl_WeekOff_Day VARCHAR(10) NOT NULL,  -- 'Sunday' … 'Saturday'
    Addl_WeekOff_Week VARCHAR(20) NOT NULL  -- 'First Week' … 'Fifth Week'
);

CREATE TABLE TA_Tbl_Holiday (
    Holiday_Id INT AUTO_INCREMENT PRIMARY KEY,
    Holiday_Name VARCHAR(100) NOT NULL,
    Holiday_Date DATE NOT NULL,
    Holiday_Type VARCHAR(5) NOT NULL DEFAULT 'G'
);

CREATE TABLE TA_Tbl_HolidayLevels (
    Holiday_Id INT NOT NULL,
    LevelId INT NOT NULL
);

CREATE TABLE TA_Tbl_LeaveType (
    LeaveType_Id INT AUTO_INCREMENT PRIMARY KEY,
    LeaveType VARCHAR(50) NOT NULL
);

CREATE TABLE TA_Tbl_LeaveApplication (
    Leave_Id INT AUTO_INCREMENT PRIMARY KEY,
    Employee_Code_Id VARCHAR(50) NOT NULL,
    Type VARCHAR(50) NOT NULL, -- 'Leave', 'Restricted Holiday', 'Comp Off', 'ESI', 'LOP'
    LeaveType_id INT NOT NULL DEFAULT 0,
    Leave_FromDate DATE NOT NULL,
    Leave_ToDate DATE NOT NULL,
    Leave_SessionFrom VARCHAR(20) NOT NULL, -- 'First half' or 'Second half'
    Leave_SessionTo VARCHAR(20) NOT NULL,
    IsApproved BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE TA_Tbl_Permission (
    Permission_Id INT AUTO_INCREMENT PRIMARY KEY,
    Employee_Code_Id VARCHAR(50) NOT NULL,
    Permission_FromTime DATETIME NOT NULL,
    Permission_ToTime DATETIME NOT NULL,
    No_Of_Hours VARCHAR(5),
    IsApproved BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE TA_Tbl_YearSettings (
    YearSettings_Id INT AUTO_INCREMENT PRIMARY KEY,
    Year_FromDate DATE NOT NULL,
    Year_ToDate DATE NOT NULL
);

CREATE TABLE TA_Tbl_BasicShiftSettings (
    ShiftSettings_Id INT AUTO_INCREMENT PRIMARY KEY,
    LevelId INT NOT NULL UNIQUE,
    AfterShiftTime BOOLEAN NOT NULL DEFAULT 0,
    BeforeShiftTime BOOLEAN NOT NULL DEFAULT 0,
    DefinedWorkhrs BOOLEAN NOT NULL DEFAULT 0,
    OverTimeStatus VARCHAR(20) NOT NULL DEFAULT '',
    WeekOffOverTime DECIMAL(5,2) NOT NULL DEFAULT 0,
    HolidayOverTime DECIMAL(5,2) NOT NULL DEFAULT 0,
    HolidayOnWeeklyOff VARCHAR(20) NOT NULL DEFAULT '',
    IsOTRoundOff BOOLEAN NOT NULL DEFAULT 0,
    IsHalfDayAttendance BOOLEAN NOT NULL DEFAULT 0,
    FlexibleHours INT NOT NULL DEFAULT 0, -- 0 off, 1 for everyone, 2 by employee
    LateEntryCalc INT NOT NULL DEFAULT 1,
    EarlyOutCalc INT NOT NULL DEFAULT 1,
    EarlyEntryCalc INT NOT NULL DEFAULT 0,
    LateExitCalc INT NOT NULL DEFAULT 0
);

CREATE TABLE TA_Tbl_OTRoundOffSlab (
    ShiftSettings_Id INT NOT NULL,
    FromMins DECIMAL(8,2) NOT NULL,
    ToMins DECIMAL(8,2) NOT NULL,
    RoundedOff DECIMAL(8,2) NOT NULL
);

CREATE TABLE TA_Tbl_SpecialOTSettings (
    CompanyId INT NOT NULL,
    Special1_FromTime TIME, Special1_ToTime TIME,
    Special2_FromTime TIME, Special2_ToTime TIME
);

CREATE TABLE TA_Tbl_BonusLeave (
    Employee_Code_Id VARCHAR(50) NOT NULL,
    BonusLeave_Date DATE NOT NULL,
    IsApproved BOOLEAN NOT NULL DEFAULT 1,
    IsReset BOOLEAN NOT NULL DEFAULT 0,
    PRIMARY KEY (Employee_Code_Id, BonusLeave_Date)
);

CREATE TABLE TA_Tbl_MonthClosure (
    CompanyId INT NOT NULL,
    Month_EndDate DATE NOT NULL
);

CREATE TABLE TA_Tbl_TempProcessDate (
    CompanyId INT NOT NULL,
    FromDate DATE NOT NULL,
    ToDate DATE NOT NULL
);

CREATE TABLE TA_Tbl_TempCompanyDetails (
    LevelId INT NOT NULL
);

CREATE TABLE TA_Tbl_LateInRule (
    CompanyId INT PRIMARY KEY,
    AllowedLateInDays INT NOT NULL
);

CREATE TABLE TA_Tbl_OffDayRule (
    CompanyId INT PRIMARY KEY,
    MarkAbsentBetweenAbsents BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE TA_Tbl_ShiftAllowance (
    Allowance_Id INT AUTO_INCREMENT PRIMARY KEY,
    Shift_Id INT NOT NULL,
    Allowance_Name VARCHAR(100) NOT NULL,
    Amount DECIMAL(10,2) NOT NULL
);

CREATE TABLE TA_Tbl_EmployeeAllowance (
    Employee_Code_Id VARCHAR(50) NOT NULL,
    Allowance_Date DATE NOT NULL,
    Allowance_Id INT NOT NULL,
    Amount DECIMAL(10,2) NOT NULL,
    PRIMARY KEY (Employee_Code_Id, Allowance_Date, Allowance_Id)
);

CREATE TABLE TA_Tbl_PackageAttendance (
    Employee_Code_Id VARCHAR(50) NOT NULL,
    Attendance_Date DATE NOT NULL,
    EmpCategoryId INT,
    FirstSession VARCHAR(100),
    SecondSession VARCHAR(100),
    InTime VARCHAR(20),
    OutTime VARCHAR(20),
    Shift_Id INT,
    PRIMARY KEY (Employee_Code_Id, Attendance_Date)
);

CREATE TABLE TA_Tbl_ClockDetails (
    Clk_Id INT AUTO_INCREMENT PRIMARY KEY,
    Clk_EmpId VARCHAR(50) NOT NULL,
    Clk_Date DATE NOT NULL,
    Clk_InDate DATE, Clk_InTime TIME,
    Clk_OutDate DATE, Clk_OutTime TIME,
    Clk_InPunchType VARCHAR(20), Clk_OutPunchType VARCHAR(20),
    IsVoid BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE TA_Tbl_TemWeekday (
    TempWeekday_Id INT AUTO_INCREMENT PRIMARY KEY,
    TempWeekday_FromDate DATE NOT NULL,
    TempWeekday_ToDate DATE NOT NULL,
    ClosingTime VARCHAR(10),
    ShiftId VARCHAR(200), -- comma-separated shift ids, no spaces
    IsDeleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE Ta_Tbl_Temporary_WeeklyOff_Levels (
    TempWeekday_Id INT NOT NULL,
    LevelId INT NOT NULL
);

CREATE TABLE TA_Tbl_OverTimeStatus (
    Process_RecID BIGINT PRIMARY KEY,
    OverTimeStatus VARCHAR(20)
);

CREATE TABLE TA_Tbl_ProcessedData (
    Process_Rec_ID BIGINT AUTO_INCREMENT PRIMARY KEY,
    Employee_Id INT NOT NULL,
    Employee_Code_Id VARCHAR(50) NOT NULL,
    ProcessDate DATE NOT NULL,
    ProcessFlag INT NOT NULL DEFAULT 0, -- 0 waiting, 1 worked out, 2 errored
    ErrorMessage TEXT,
    Status VARCHAR(10),
    Shift_Id INT, Shift_StartTime VARCHAR(10), Shift_EndTime VARCHAR(10),
    Attendance VARCHAR(100), FNAttendanceCode VARCHAR(100), ANAttendanceCode VARCHAR(100),
    TotalDays DECIMAL(4,2), LeaveCode VARCHAR(100),
    InTime VARCHAR(20), Indate VARCHAR(20), Inpunch VARCHAR(20),
    OutTime VARCHAR(20), Outdate VARCHAR(20), Outpunch VARCHAR(20),
    LateIn VARCHAR(10), LateInMins DECIMAL(10,2),
    EarlyOut VARCHAR(10), EarlyOutMins DECIMAL(10,2),
    EarlyEntry INT, EarlyInmins DECIMAL(10,2), EarlyInHrs VARCHAR(10),
    LateExit INT, lateExitMins DECIMAL(10,2), LateExitHours VARCHAR(10),
    WorkHrs VARCHAR(10), WorkHoursInMins DECIMAL(10,2),
    HrsWork VARCHAR(10), HoursWorkInMins DECIMAL(10,2),
    HrsLess VARCHAR(10), LessHoursInMins DECIMAL(10,2),
    HrsExtra VARCHAR(10), ExtraMins DECIMAL(10,2),
    BreakHrs VARCHAR(10), BreakHrsInMins DECIMAL(10,2),
    LunchHrs VARCHAR(10), LunchHrsInMins DECIMAL(10,2),
    PermissionHrs VARCHAR(10), PermissionHrsInMins DECIMAL(10,2),
    HrsOT VARCHAR(10), NormOT VARCHAR(10), OffOT VARCHAR(10), HolOT VARCHAR(10),
    OtMins DECIMAL(10,2), OvertimeStatus VARCHAR(20),
    SPEC_NormOT1 VARCHAR(10), SPEC_NormOTMins1 DECIMAL(10,2), SPEC_NormOT2 VARCHAR(10), SPEC_NormOTMins2 DECIMAL(10,2),
    SPEC_OffOT1 VARCHAR(10), SPEC_OffOTMins1 DECIMAL(10,2), SPEC_OffOT2 VARCHAR(10), SPEC_OffOTMins2 DECIMAL(10,2),
    SPEC_HOLOT1 VARCHAR(10), SPEC_HOLOTMins1 DECIMAL(10,2), SPEC_HOLOT2 VARCHAR(10), SPEC_HOLOTMins2 DECIMAL(10,2),
    YearSettingId INT,
    UNIQUE KEY (Employee_Code_Id, ProcessDate)
);
