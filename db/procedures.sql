-- Stored procedures of the TimeCheck data process service (MariaDB). Parameters come in the
-- order the service passes them; where SQL Server would RETURN a value, the procedure SELECTs it.
DELIMITER //

-- The company (root level) above a level.
CREATE FUNCTION Fn_Ta_GetRootLevel(p_LevelId INT) RETURNS INT READS SQL DATA
BEGIN
    DECLARE v_Level INT DEFAULT p_LevelId;
    DECLARE v_Parent INT;
    LOOP
        SET v_Parent = (SELECT Parent_Id FROM TA_Tbl_Level WHERE Level_Id = v_Level);
        IF v_Parent IS NULL THEN
            RETURN v_Level;
        END IF;
        SET v_Level = v_Parent;
    END LOOP;
END //

-- The basic shift settings of a level, or of its company when the level has none.
CREATE FUNCTION Fn_Ta_GetShiftSettingsId(p_LevelId INT) RETURNS INT READS SQL DATA
BEGIN
    RETURN (SELECT ShiftSettings_Id FROM TA_Tbl_BasicShiftSettings
            WHERE LevelId IN (p_LevelId, Fn_Ta_GetRootLevel(p_LevelId))
            ORDER BY LevelId = p_LevelId DESC LIMIT 1);
END //

CREATE PROCEDURE Proc_Ta_UpdateProcessedDataForService(IN p_UpdateQuery TEXT)
BEGIN
    SET @strUpdateQuery = p_UpdateQuery;
    PREPARE stmtUpdate FROM @strUpdateQuery;
    EXECUTE stmtUpdate;
    DEALLOCATE PREPARE stmtUpdate;
END //

CREATE PROCEDURE Proc_Ta_SkipErroredDataForService(IN p_Process_Rec_ID BIGINT, IN p_errorMessage TEXT)
BEGIN
    UPDATE TA_Tbl_ProcessedData SET ProcessFlag = 2, ErrorMessage = p_errorMessage
    WHERE Process_Rec_ID = p_Process_Rec_ID;
END //

CREATE PROCEDURE Proc_TA_CheckHolidayForService(IN p_FromDate VARCHAR(30), IN p_HolidayType VARCHAR(5), IN p_EmployeeAutoId INT)
BEGIN
    CALL Proc_TA_CheckHolidayBasedOnLevel(p_FromDate, p_FromDate, p_HolidayType, p_EmployeeAutoId);
END //

CREATE PROCEDURE Proc_TA_CheckHolidayBasedOnLevel(IN p_FromDate VARCHAR(30), IN p_ToDate VARCHAR(30), IN p_HolidayType VARCHAR(5), IN p_EmployeeAutoId INT)
BEGIN
    SELECT IFNULL(MIN(H.Holiday_Id), 0) AS Holiday_Id
    FROM TA_Tbl_Holiday H
    INNER JOIN TA_Tbl_HolidayLevels HL ON HL.Holiday_Id = H.Holiday_Id
    INNER JOIN TA_Tbl_Employee E ON E.LevelId = HL.LevelId
    WHERE E.Employee_Id = p_EmployeeAutoId AND H.Holiday_Type = p_HolidayType
      AND H.Holiday_Date BETWEEN DATE(p_FromDate) AND DATE(p_ToDate);
END //

CREATE PROCEDURE Proc_TA_SelectShiftIdForService(IN p_EmployeeId INT, IN p_Date DATETIME, IN p_LevelId INT)
BEGIN
    IF EXISTS (SELECT 1 FROM TA_Tbl_WeeklyOff WHERE LevelId = p_LevelId AND WeekOff_Day = DAYNAME(p_Date)) THEN
        SELECT -1 AS Shift_Id;
    ELSE
        SELECT IFNULL((SELECT Shift_Id FROM TA_Tbl_ShiftRoster
                       WHERE Employee_Id = p_EmployeeId AND DATE(p_Date) BETWEEN Roster_FromDate AND Roster_ToDate
                       ORDER BY Roster_FromDate DESC LIMIT 1), 0) AS Shift_Id;
    END IF;
END //

CREATE PROCEDURE Proc_TA_ShiftDetailsByIdForService(IN p_ShiftId INT)
BEGIN
    SELECT * FROM TA_Tbl_Shift WHERE Shift_Id = p_ShiftId;
END //

CREATE PROCEDURE Proc_Ta_SelectLeaveDetailsForService(IN p_Employee_Code_Id VARCHAR(50), IN p_Date DATETIME)
BEGIN
    SELECT Leave_FromDate, Leave_ToDate, Leave_SessionFrom, Leave_SessionTo, Type, LeaveType_id
    FROM TA_Tbl_LeaveApplication
    WHERE Employee_Code_Id = p_Employee_Code_Id AND IsApproved = 1
      AND DATE(p_Date) BETWEEN Leave_FromDate AND Leave_ToDate
    ORDER BY Leave_Id;
END //

CREATE PROCEDURE Proc_Ta_GetLeaveTypeForservice(IN p_LeaveTypeId BIGINT)
BEGIN
    SELECT LeaveType FROM TA_Tbl_LeaveType WHERE LeaveType_Id = p_LeaveTypeId;
END //

CREATE PROCEDURE Proc_Ta_GettingPermissionDetailsForService(IN p_Employee_Code_Id VARCHAR(50), IN p_Date DATETIME)
BEGIN
    SELECT Permission_FromTime, Permission_ToTime, No_Of_Hours
    FROM TA_Tbl_Permission
    WHERE Employee_Code_Id = p_Employee_Code_Id AND IsApproved = 1 AND DATE(Permission_FromTime) = DATE(p_Date)
    ORDER BY Permission_FromTime;
END //

CREATE PROCEDURE Proc_Ta_CheckAdditionalWeekOffForService(IN p_SwipeCardNo VARCHAR(50), IN p_Date DATETIME)
BEGIN
    SELECT Addl_WeekOff_Day, Addl_WeekOff_Week FROM TA_Tbl_AdditionalWeekOff WHERE Employee_Code_Id = p_SwipeCardNo;
END //

CREATE PROCEDURE Proc_Ta_GetYearSettingIdForService(IN p_Date DATETIME)
BEGIN
    SELECT YearSettings_Id FROM TA_Tbl_YearSettings WHERE DATE(p_Date) BETWEEN Year_FromDate AND Year_ToDate;
END //

CREATE PROCEDURE Proc_Ta_GetLevelIdForService(IN p_Employee_Code_Id VARCHAR(50), IN p_Date VARCHAR(30))
BEGIN
    SELECT LevelId FROM TA_Tbl_Employee WHERE Employee_Code_Id = p_Employee_Code_Id;
END //

CREATE PROCEDURE Proc_Ta_GetCompanyIdForService(IN p_LevelId INT)
BEGIN
    SELECT Level_Id AS Id FROM TA_Tbl_Level WHERE Level_Id = Fn_Ta_GetRootLevel(p_LevelId);
END //

CREATE PROCEDURE Proc_Ta_GetFirstInDetailsForService(IN p_SwipeCardNo VARCHAR(50), IN p_Date VARCHAR(30))
BEGIN
    SELECT TIMESTAMP(Clk_InDate, Clk_InTime) AS FirstIn FROM TA_Tbl_ClockDetails
    WHERE Clk_EmpId = p_SwipeCardNo AND Clk_Date = p_Date AND IsVoid = 0 AND Clk_InDate IS NOT NULL
    ORDER BY FirstIn LIMIT 1;
END //

CREATE PROCEDURE Proc_Ta_GetFirstInPunchTypeForService(IN p_SwipeCardNo VARCHAR(50), IN p_Date VARCHAR(30))
BEGIN
    SELECT Clk_InPunchType AS FirstIn FROM TA_Tbl_ClockDetails
    WHERE Clk_EmpId = p_SwipeCardNo AND Clk_Date = p_Date AND IsVoid = 0 AND Clk_InDate IS NOT NULL
    ORDER BY TIMESTAMP(Clk_InDate, Clk_InTime) LIMIT 1;
END //

CREATE PROCEDURE Proc_Ta_GetLastOutForServiceDataProcess(IN p_SwipeCardNo VARCHAR(50), IN p_Date VARCHAR(30), IN p_LevelId VARCHAR(20), IN p_ShiftId INT)
BEGIN
    SELECT MAX(TIMESTAMP(Clk_OutDate, Clk_OutTime)) AS LastOut FROM TA_Tbl_ClockDetails
    WHERE Clk_EmpId = p_SwipeCardNo AND Clk_Date = p_Date AND IsVoid = 0 AND Clk_OutDate IS NOT NULL;
END //

CREATE PROCEDURE Proc_TA_CalculatePhysicalWorkHoursForService(IN p_SwipeCardNo VARCHAR(50), IN p_Date VARCHAR(30))
BEGIN
    SELECT IFNULL(SUM(TIMESTAMPDIFF(MINUTE, TIMESTAMP(Clk_InDate, Clk_InTime), TIMESTAMP(Clk_OutDate, Clk_OutTime))), 0) AS PhysicalMins
    FROM TA_Tbl_ClockDetails
    WHERE Clk_EmpId = p_SwipeCardNo AND Clk_Date = p_Date AND IsVoid = 0 AND Clk_InDate IS NOT NULL AND Clk_OutDate IS NOT NULL;
END //

CREATE PROCEDURE Proc_Ta_TotalBreakHours(IN p_SwipeCardNo VARCHAR(50), IN p_Date VARCHAR(30))
BEGIN
    SELECT IFNULL(SUM(TIMESTAMPDIFF(MINUTE, PrevOut, TIMESTAMP(Clk_InDate, Clk_InTime))), 0) AS BreakMins
    FROM (SELECT Clk_InDate, Clk_InTime,
                 LAG(TIMESTAMP(Clk_OutDate, Clk_OutTime)) OVER (ORDER BY TIMESTAMP(Clk_InDate, Clk_InTime)) AS PrevOut
          FROM TA_Tbl_ClockDetails
          WHERE Clk_EmpId = p_SwipeCardNo AND Clk_Date = p_Date AND IsVoid = 0 AND Clk_InDate IS NOT NULL) Punches
    WHERE PrevOut IS NOT NULL;
END //

CREATE PROCEDURE Proc_Ta_ToGetLunchHours(IN p_EmployeeCodeId VARCHAR(50), IN p_Date VARCHAR(30), IN p_ShiftId INT, IN p_LevelId VARCHAR(20), IN p_addWeekOff INT)
BEGIN
    SELECT IFNULL((SELECT TIMESTAMPDIFF(MINUTE, STR_TO_DATE(Shift_BreakStartTime2, '%h:%i %p'), STR_TO_DATE(Shift_BreakEndTime2, '%h:%i %p'))
                   FROM TA_Tbl_Shift WHERE Shift_Id = p_ShiftId AND p_addWeekOff = 0), 0) AS LunchMins;
END //

CREATE PROCEDURE Proc_Ta_GetBasicShiftSettingDetailsForService(IN p_CompanyId INT)
BEGIN
    SELECT * FROM TA_Tbl_BasicShiftSettings WHERE ShiftSettings_Id = Fn_Ta_GetShiftSettingsId(p_CompanyId);
END //

CREATE PROCEDURE Proc_Ta_GettingOTRoundOffValuesForService(IN p_ShiftSettingId BIGINT, IN p_OvertimeMins DOUBLE, IN p_IsOTRoundOff VARCHAR(10))
BEGIN
    SELECT IFNULL((SELECT RoundedOff FROM TA_Tbl_OTRoundOffSlab
                   WHERE ShiftSettings_Id = p_ShiftSettingId AND p_IsOTRoundOff IN ('True', '1')
                     AND p_OvertimeMins BETWEEN FromMins AND ToMins LIMIT 1), p_OvertimeMins) AS RoundedOff;
END //

-- Splits the overtime minutes by the company's two special time windows: each special part is
-- the part of FirstIn..LastOut inside its window, at most the overtime together; the rest is normal.
CREATE PROCEDURE CalculateSpecialOvertimeOnWeeklyAndHolidays(IN p_FirstIn DATETIME, IN p_LastOut DATETIME, IN p_CompanyId INT,
    IN p_TotalOTMins DOUBLE, IN p_flag VARCHAR(10), IN p_ShiftId INT, IN p_ShiftDate DATETIME)
BEGIN
    DECLARE v_From1, v_To1, v_From2, v_To2 DATETIME;
    DECLARE v_Special1, v_Special2 DOUBLE DEFAULT 0;
    SELECT TIMESTAMP(DATE(p_ShiftDate), Special1_FromTime), TIMESTAMP(DATE(p_ShiftDate), Special1_ToTime),
           TIMESTAMP(DATE(p_ShiftDate), Special2_FromTime), TIMESTAMP(DATE(p_ShiftDate), Special2_ToTime)
    INTO v_From1, v_To1, v_From2, v_To2
    FROM TA_Tbl_SpecialOTSettings WHERE CompanyId = p_CompanyId LIMIT 1;
    IF v_To1 <= v_From1 THEN SET v_To1 = v_To1 + INTERVAL 1 DAY; END IF;
    IF v_To2 <= v_From2 THEN SET v_To2 = v_To2 + INTERVAL 1 DAY; END IF;
    SET v_Special1 = LEAST(p_TotalOTMins, GREATEST(0, IFNULL(TIMESTAMPDIFF(MINUTE, GREATEST(p_FirstIn, v_From1), LEAST(p_LastOut, v_To1)), 0)));
    SET v_Special2 = LEAST(p_TotalOTMins - v_Special1, GREATEST(0, IFNULL(TIMESTAMPDIFF(MINUTE, GREATEST(p_FirstIn, v_From2), LEAST(p_LastOut, v_To2)), 0)));
    SELECT p_TotalOTMins - v_Special1 - v_Special2 AS Normal, v_Special1 AS Special1, v_Special2 AS Special2;
END //

CREATE PROCEDURE Proc_Ta_UpdateBonusLeavesForService()
BEGIN
    UPDATE TA_Tbl_ProcessedData P
    INNER JOIN TA_Tbl_BonusLeave B ON B.Employee_Code_Id = P.Employee_Code_Id AND B.BonusLeave_Date = P.ProcessDate
    SET P.Status = 'BL'
    WHERE P.ProcessFlag = 0 AND B.IsApproved = 1 AND B.IsReset = 0;
END //

CREATE PROCEDURE Proc_Ta_ResetBonusLeaveForService(IN p_Employee_Code_Id VARCHAR(50), IN p_Date DATETIME)
BEGIN
    UPDATE TA_Tbl_BonusLeave SET IsReset = 1
    WHERE Employee_Code_Id = p_Employee_Code_Id AND BonusLeave_Date = DATE(p_Date);
END //

-- The processing window: from the day after the company's last month-closure end date (or after
-- DefaultMonthClosureDate when no month is closed) to today.
CREATE PROCEDURE Proc_Ta_GetMonthClosureEndDateForService(IN p_CompanyId INT, IN p_DefaultMonthClosureDate VARCHAR(30))
BEGIN
    DELETE FROM TA_Tbl_TempProcessDate;
    INSERT INTO TA_Tbl_TempProcessDate (CompanyId, FromDate, ToDate)
    SELECT p_CompanyId, IFNULL(MAX(Month_EndDate), DATE(p_DefaultMonthClosureDate)) + INTERVAL 1 DAY, CURDATE()
    FROM TA_Tbl_MonthClosure WHERE CompanyId = p_CompanyId;
END //

CREATE PROCEDURE Proc_Ta_Delete_CompanyDetailsForService()
BEGIN
    DELETE FROM TA_Tbl_TempCompanyDetails;
END //

CREATE PROCEDURE Proc_Ta_GetChildrenLevels(IN p_ParentId INT)
BEGIN
    INSERT INTO TA_Tbl_TempCompanyDetails (LevelId)
    WITH RECURSIVE Levels AS (
        SELECT Level_Id FROM TA_Tbl_Level WHERE Level_Id = p_ParentId
        UNION ALL
        SELECT L.Level_Id FROM TA_Tbl_Level L INNER JOIN Levels ON L.Parent_Id = Levels.Level_Id
    )
    SELECT Level_Id FROM Levels;
END //

CREATE PROCEDURE PROC_TA_INSERT_PROCESSDATA_SERVICE()
BEGIN
    INSERT INTO TA_Tbl_ProcessedData (Employee_Id, Employee_Code_Id, ProcessDate, ProcessFlag)
    WITH RECURSIVE Dates AS (
        SELECT FromDate AS ProcessDate, ToDate FROM TA_Tbl_TempProcessDate
        UNION ALL
        SELECT ProcessDate + INTERVAL 1 DAY, ToDate FROM Dates WHERE ProcessDate < ToDate
    )
    SELECT E.Employee_Id, E.Employee_Code_Id, D.ProcessDate, 0
    FROM TA_Tbl_Employee E
    INNER JOIN TA_Tbl_TempCompanyDetails C ON C.LevelId = E.LevelId
    CROSS JOIN Dates D
    WHERE E.IsActive = 1
      AND NOT EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData P WHERE P.Employee_Code_Id = E.Employee_Code_Id AND P.ProcessDate = D.ProcessDate);
END //

-- The waiting rows of the window for the gathered levels, with the values the calculations take.
CREATE PROCEDURE Proc_Ta_GetProcessDataForService(IN p_CompanyId INT)
BEGIN
    SELECT P.Process_Rec_ID, P.Employee_Id, P.Employee_Code_Id, DATE_FORMAT(P.ProcessDate, '%Y-%m-%d') AS ProcessDate,
           IFNULL(P.InTime, '') AS InTime, IFNULL(P.Status, '') AS Status, E.OT_Eligible, E.CompOff_Eligible,
           E.IsEmployeewiseFlexiHours, E.LevelId, S.ShiftSettings_Id, S.WeekOffOverTime, S.HolidayOverTime,
           S.HolidayOnWeeklyOff, S.IsOTRoundOff, S.IsHalfDayAttendance, S.FlexibleHours, S.LateEntryCalc,
           S.EarlyOutCalc, S.EarlyEntryCalc, S.LateExitCalc
    FROM TA_Tbl_ProcessedData P
    INNER JOIN TA_Tbl_Employee E ON E.Employee_Id = P.Employee_Id
    INNER JOIN TA_Tbl_TempCompanyDetails C ON C.LevelId = E.LevelId
    INNER JOIN TA_Tbl_TempProcessDate W ON W.CompanyId = p_CompanyId AND P.ProcessDate BETWEEN W.FromDate AND W.ToDate
    INNER JOIN TA_Tbl_BasicShiftSettings S ON S.ShiftSettings_Id = Fn_Ta_GetShiftSettingsId(E.LevelId)
    WHERE P.ProcessFlag = 0
    ORDER BY P.ProcessDate, P.Employee_Id;
END //

-- Each time the employee's late-in days of the month reach the company's allowed count, that
-- day's forenoon becomes Absent and TotalDays drops by 0.5.
CREATE PROCEDURE PROC_TA_AttendanceUpdationBasedOnLateIn(IN p_ShiftDate DATETIME, IN p_EmployeeCodeId VARCHAR(50), IN p_CompanyId INT)
BEGIN
    DECLARE v_Allowed INT;
    DECLARE v_LateDays INT;
    SELECT AllowedLateInDays INTO v_Allowed FROM TA_Tbl_LateInRule WHERE CompanyId = p_CompanyId;
    IF v_Allowed > 0 AND EXISTS (SELECT 1 FROM TA_Tbl_ProcessedData WHERE Employee_Code_Id = p_EmployeeCodeId
                                 AND ProcessDate = DATE(p_ShiftDate) AND LateInMins > 0) THEN
        SELECT COUNT(*) INTO v_LateDays FROM TA_Tbl_ProcessedData
        WHERE Employee_Code_Id = p_EmployeeCodeId AND LateInMins > 0
          AND ProcessDate BETWEEN DATE_FORMAT(p_ShiftDate, '%Y-%m-01') AND DATE(p_ShiftDate);
        IF v_LateDays MOD v_Allowed = 0 THEN
            UPDATE TA_Tbl_ProcessedData SET FNAttendanceCode = 'Absent', TotalDays = TotalDays - 0.5
            WHERE Employee_Code_Id = p_EmployeeCodeId AND ProcessDate = DATE(p_ShiftDate) AND FNAttendanceCode <> 'Absent';
        END IF;
    END IF;
END //

-- With the company's rule on, a weekly-off or holiday row between two Absent days becomes Absent.
-- The day before is looked at too, since its next day is only known now.
CREATE PROCEDURE Proc_TA_MarkAbsentForWeekoffHoliday(IN p_Date DATETIME, IN p_EmployeeCodeId VARCHAR(50), IN p_CompanyId INT)
BEGIN
    IF EXISTS (SELECT 1 FROM TA_Tbl_OffDayRule WHERE CompanyId = p_CompanyId AND MarkAbsentBetweenAbsents = 1) THEN
        UPDATE TA_Tbl_ProcessedData P
        INNER JOIN TA_Tbl_ProcessedData Prev ON Prev.Employee_Code_Id = P.Employee_Code_Id AND Prev.ProcessDate = P.ProcessDate - INTERVAL 1 DAY
        INNER JOIN TA_Tbl_ProcessedData Nxt ON Nxt.Employee_Code_Id = P.Employee_Code_Id AND Nxt.ProcessDate = P.ProcessDate + INTERVAL 1 DAY
        SET P.Attendance = 'Absent', P.FNAttendanceCode = 'Absent', P.ANAttendanceCode = 'Absent'
        WHERE P.Employee_Code_Id = p_EmployeeCodeId AND P.ProcessDate IN (DATE(p_Date), DATE(p_Date) - INTERVAL 1 DAY)
          AND P.Attendance IN ('Weekly Off', 'Holiday') AND Prev.Attendance = 'Absent' AND Nxt.Attendance = 'Absent';
    END IF;
END //

CREATE PROCEDURE Proc_TA_UpdateAttendance_Nordanix(IN p_EmployeeCodeId VARCHAR(50), IN p_Date DATETIME, IN p_EmpCategoryId INT,
    IN p_FirstSession VARCHAR(100), IN p_SecondSession VARCHAR(100), IN p_InTime VARCHAR(20), IN p_OutTime VARCHAR(20), IN p_ShiftId INT)
BEGIN
    REPLACE INTO TA_Tbl_PackageAttendance (Employee_Code_Id, Attendance_Date, EmpCategoryId, FirstSession, SecondSession, InTime, OutTime, Shift_Id)
    VALUES (p_EmployeeCodeId, DATE(p_Date), p_EmpCategoryId, p_FirstSession, p_SecondSession, p_InTime, p_OutTime, p_ShiftId);
END //

-- Gives the shift's allowances for a day with both halves Present and the defined minutes worked.
CREATE PROCEDURE Proc_TA_Calculate_Diff_Allowances(IN p_EmployeeCodeId VARCHAR(50), IN p_ShiftId INT, IN p_WorkedMins DOUBLE,
    IN p_FNAttendance VARCHAR(100), IN p_ANAttendance VARCHAR(100), IN p_DefinedMins INT, IN p_ShiftDate DATETIME)
BEGIN
    DELETE FROM TA_Tbl_EmployeeAllowance WHERE Employee_Code_Id = p_EmployeeCodeId AND Allowance_Date = DATE(p_ShiftDate);
    INSERT INTO TA_Tbl_EmployeeAllowance (Employee_Code_Id, Allowance_Date, Allowance_Id, Amount)
    SELECT p_EmployeeCodeId, DATE(p_ShiftDate), Allowance_Id, Amount FROM TA_Tbl_ShiftAllowance
    WHERE Shift_Id = p_ShiftId AND p_FNAttendance = 'Present' AND p_ANAttendance = 'Present' AND p_WorkedMins >= p_DefinedMins;
END //

-- Stands in for the licence, which is not shipped: no page is licensed.
CREATE PROCEDURE Proc_TA_CheckPageExistsInLicense(IN p_pageID INT)
BEGIN
    SELECT 0 AS PageExists;
END //

DELIMITER ;
