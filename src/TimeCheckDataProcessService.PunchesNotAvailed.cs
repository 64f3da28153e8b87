/*
 * For an employee-day with no punches, works out the attendance label (holiday, weekly off, leave,
 * absent or blank), the day fraction and the expected work hours. It then builds one UPDATE
 * statement for the processed-data row and passes it to a stored procedure. Holiday id, shift id
 * -1 or the extra weekly-off flag are checked first, then the leave table with the instance field
 * strLeaveDay choosing full day or session, and otherwise absent. The shared field dtPermission is
 * filled only on that last path and is read again while the query is built. Errors raised while
 * building or executing the update are logged to the event log, not rethrown.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.ServiceProcess;
namespace TimecheckDataProcess
{
	public partial class TimeCheckDataProcessService : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Maps "H", "A", "WO" and "P" to their labels; null or any other flag gives the empty
		/// string.
		/// </summary>
		private string getAttendanceStatusUsingFlag(string strflag)
		{
			string result = "";
			if (strflag != null)
			{
				if (strflag == "H")
				{
					result = "Holiday";
				}
				else if (strflag == "A")
				{
					result = "Absent";
				}
				else if (strflag == "WO")
				{
					result = "Weekly Off";
				}
				else if (strflag == "P")
				{
					result = "Present";
				}
			}
			return result;
		}
		
		/// <summary>
		/// dtmWorkHrs carries the expected working hours as a time of day; it may be swapped for
		/// half-shift hours or reduced by permission hours before being written.
		/// </summary>
		private void UpdateAttendance_PunchesNotAvailed(long inProcess_Rec_ID, int inEmployee_Id, string inEmployee_Code_Id, string inDate, bool isTempWeekday, int intYearSettingId, int intShiftId, DateTime dtmDate, DataTable dtShift, DateTime dtmWorkHrs, string strWorkHrs, int isAdditionalWeeklyOff, int HolidayId, DataTable dtLeave, int EarlyEntryCalc, int lateExitCalc, string strLeaveCode, string strLeaveCategory)
		{
			// Defaults describe a full absent day; each branch below overwrites only what applies
			// to it.
			double dblTotalDays = 1.0;
			string strAttendance = "Absent";
			string strFNAttendanceCode = "Absent";
			string strANAttendanceCode = "Absent";
			string leaveType = "";
			string strShiftStartTime = string.Empty;
			string strShiftEndTime = string.Empty;
			// Shift times are kept only when non-null and non-empty; an empty value later leaves
			// that column out of the update.
			if (dtShift.Rows.Count > 0)
			{
				if (dtShift.Rows[0]["Shift_StartTime"] != DBNull.Value && Convert.ToString(dtShift.Rows[0]["Shift_StartTime"]) != string.Empty)
				{
					strShiftStartTime = Convert.ToString(dtShift.Rows[0]["Shift_StartTime"]);
				}
				if (dtShift.Rows[0]["Shift_EndTime"] != DBNull.Value && Convert.ToString(dtShift.Rows[0]["Shift_EndTime"]) != string.Empty)
				{
					strShiftEndTime = Convert.ToString(dtShift.Rows[0]["Shift_EndTime"]);
				}
			}
			// Starts each call with an empty table so the permission columns are zeroed unless the
			// last branch below finds a permission.
			this.dtPermission = new DataTable();
			// Holiday wins over weekly off; shift id -1 or the additional weekly-off flag both
			// count as weekly off.
			if (HolidayId != 0 || intShiftId == -1 || isAdditionalWeeklyOff == 1)
			{
				if (HolidayId != 0)
				{
					strAttendance = this.getAttendanceStatusUsingFlag("H");
				}
				else if (intShiftId == -1 || isAdditionalWeeklyOff == 1)
				{
					strAttendance = this.getAttendanceStatusUsingFlag("WO");
				}
				strANAttendanceCode = strAttendance;
				strFNAttendanceCode = strAttendance;
				this.ResetBonusLeave(inEmployee_Code_Id, dtmDate);
			}
			else if (dtLeave.Rows.Count > 0)
			{
				if (strLeaveCategory != string.Empty)
				{
					if (strLeaveCategory == "Leave")
					{
						if (dtLeave.Rows[0]["LeaveType_id"] != DBNull.Value)
						{
							// A positive LeaveType_id is resolved through GetLeaveType; zero or
							// below takes the label from the row's Type column instead.
							if (int.Parse(Convert.ToString(dtLeave.Rows[0]["LeaveType_id"])) > 0)
							{
								leaveType = this.GetLeaveType(int.Parse(Convert.ToString(dtLeave.Rows[0]["LeaveType_id"])));
								if (leaveType != string.Empty)
								{
									if (this.strLeaveDay != null)
									{
										if (this.strLeaveDay == "Full Day")
										{
											dblTotalDays = 1.0;
											strFNAttendanceCode = leaveType;
											strANAttendanceCode = leaveType;
										}
										else if (this.strLeaveDay == "First Session")
										{
											// First-session leave marks only the forenoon; the
											// afternoon stays Absent, the day counts 0.5 and
											// expected hours become the second-half hours still to
											// be worked.
											strFNAttendanceCode = leaveType;
											dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_SecondHalfWorkingHours"]);
											dblTotalDays = 0.5;
										}
										else if (this.strLeaveDay == "Second Session")
										{
											strANAttendanceCode = leaveType;
											dblTotalDays = 0.5;
											dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_FirstHalfWorkingHours"]);
										}
									}
									strAttendance = leaveType;
								}
							}
							else
							{
								if (this.strLeaveDay == "Full Day")
								{
									dblTotalDays = 1.0;
								}
								// Both session codes stay Absent here; only the overall label
								// comes from Type.
								strAttendance = Convert.ToString(dtLeave.Rows[0]["Type"]);
							}
						}
					}
					else
					{
						// Any category other than "Leave" is used directly as the label, with the
						// same full-day or session split.
						strAttendance = strLeaveCategory;
						if (this.strLeaveDay != null)
						{
							if (this.strLeaveDay == "Full Day")
							{
								dblTotalDays = 1.0;
								strFNAttendanceCode = strLeaveCategory;
								strANAttendanceCode = strLeaveCategory;
							}
							else if (this.strLeaveDay == "First Session")
							{
								strFNAttendanceCode = strLeaveCategory;
								dblTotalDays = 0.5;
								dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_SecondHalfWorkingHours"]);
							}
							else if (this.strLeaveDay == "Second Session")
							{
								strANAttendanceCode = strLeaveCategory;
								dblTotalDays = 0.5;
								dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_FirstHalfWorkingHours"]);
							}
						}
					}
				}
				this.ResetBonusLeave(inEmployee_Code_Id, dtmDate);
			}
			else
			{
				// With no holiday, weekly off or leave, a positive shift means Absent; a shift of
				// 0 or below leaves the label empty, while the session codes keep their Absent
				// defaults.
				if (intShiftId > 0)
				{
					strAttendance = this.getAttendanceStatusUsingFlag("A");
					strANAttendanceCode = strAttendance;
					strFNAttendanceCode = strAttendance;
					this.ResetBonusLeave(inEmployee_Code_Id, dtmDate);
				}
				else
				{
					strAttendance = string.Empty;
				}
				// Permission is looked up only on this branch; the other branches write none.
				this.dtPermission = this.CheckPermissionAppliedorNot(inEmployee_Code_Id, dtmDate);
				if (this.dtPermission.Rows.Count > 0 && this.dtPermission.Rows[0]["No_Of_Hours"] != DBNull.Value && this.dtPermission.Rows[0]["No_Of_Hours"].ToString() != string.Empty)
				{
					// Subtracts the permission length as a time span, e.g. 08:00 expected with
					// No_Of_Hours "01:30" leaves 06:30.
					dtmWorkHrs = dtmWorkHrs.Subtract(Convert.ToDateTime(this.dtPermission.Rows[0]["No_Of_Hours"].ToString()).TimeOfDay);
				}
			}
			try
			{
				// Text values have single quotes doubled before being embedded; numbers are
				// concatenated as they are. ProcessFlag is set to 1 and Status is cleared.
				string strUpdateQuery = "UPDATE TA_Tbl_ProcessedData SET Shift_Id=" + intShiftId + ",TotalDays=" + dblTotalDays + ",LeaveCode =N'" + strLeaveCode.Replace("'", "''") + "',ProcessFlag = 1,Status = NULL,";
				// An empty label is stored as Absent, which is how the no-shift case ends up.
				if (strAttendance == string.Empty)
				{
					strUpdateQuery += "Attendance = N'Absent',";
					strUpdateQuery += " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + strANAttendanceCode.Replace("'", "''") + "',";
				}
				else
				{
					strUpdateQuery += "Attendance = N'" + strAttendance.Replace("'", "''") + "',";
					strUpdateQuery += " FNAttendanceCode=N'" + strFNAttendanceCode.Replace("'", "''") + "' , ANAttendanceCode=N'" + strANAttendanceCode.Replace("'", "''") + "',";
				}
				// With no punches, all in/out, late, early and overtime columns are zeroed or
				// nulled.
				strUpdateQuery += "InTime =N'00:00',LateIn=N'00:00',LateInMins=0,Inpunch=NULL,Indate=NULL,";
				strUpdateQuery += "OutTime =N'00:00',EarlyOut=N'00:00',EarlyOutMins=0,HrsExtra=N'00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT=N'00:00',OffOT=N'00:00',HolOT=N'00:00',Outdate=NULL,Outpunch=NULL,";
				if (intShiftId > 0)
				{
					string strHours = string.Empty;
					string strMinutes = string.Empty;
					// strLeaveDay is tested here on every path, including holiday and absent days.
					// Full Day writes 00:00, a temporary weekday writes strWorkHrs as given, and
					// otherwise hours and minutes are zero-padded, e.g. 6:5 becomes "06:05".
					if (this.strLeaveDay == "Full Day")
					{
						strUpdateQuery += "WorkHrs =N'00:00'";
					}
					else if (isTempWeekday)
					{
						strUpdateQuery += "WorkHrs =N'" + (strWorkHrs ?? string.Empty).Replace("'", "''") + "'";
					}
					else
					{
						strHours = dtmWorkHrs.Hour.ToString().Length > 1 ? dtmWorkHrs.Hour.ToString() : "0" + dtmWorkHrs.Hour.ToString();
						strMinutes = dtmWorkHrs.Minute.ToString().Length > 1 ? dtmWorkHrs.Minute.ToString() : "0" + dtmWorkHrs.Minute.ToString();
						strUpdateQuery += "WorkHrs =N'" + strHours + ":" + strMinutes + "'";
					}
					if (strShiftStartTime != "")
					{
						strUpdateQuery += ",Shift_StartTime =N'" + strShiftStartTime.Replace("'", "''") + "'";
					}
					if (strShiftEndTime != "")
					{
						strUpdateQuery += ",Shift_EndTime =N'" + strShiftEndTime.Replace("'", "''") + "'";
					}
				}
				else
				{
					// Without a positive shift, work hours and shift times are cleared.
					strUpdateQuery += "WorkHrs = NULL";
					strUpdateQuery += ",Shift_StartTime = NULL";
					strUpdateQuery += ",Shift_EndTime = NULL";
				}
				// Only a value of 1 is written; any other value becomes 0.
				strUpdateQuery += ",EarlyEntry =" + (EarlyEntryCalc == 1 ? EarlyEntryCalc : 0);
				strUpdateQuery += ",LateExit = " + (lateExitCalc == 1 ? lateExitCalc : 0);
				strUpdateQuery += ",HrsWork =N'00:00',HrsOT =N'00:00'";
				strUpdateQuery += ",HrsLess =N'00:00',LessHoursInMins=0";
				strUpdateQuery += ",BreakHrs =N'00:00'";
				strUpdateQuery += ",LunchHrs =N'00:00'";
				strUpdateQuery += ",HoursWorkInMins =N'0'";
				strUpdateQuery += ",BreakHrsInMins =N'0'";
				strUpdateQuery += ",LunchHrsInMins =N'0',WorkHoursInMins=0";
				strUpdateQuery += ",YearSettingId =N'" + intYearSettingId + "'";
				if (this.dtPermission.Rows.Count > 0)
				{
					// Minutes come from To minus From (10:00 to 11:30 gives "01:30:00"), while
					// PermissionHrs stores No_Of_Hours unchanged.
					DateTime dtmPermissionToTime = Convert.ToDateTime(Convert.ToString(this.dtPermission.Rows[0]["Permission_ToTime"]));
					DateTime dtmPermissionFromTime = Convert.ToDateTime(Convert.ToString(this.dtPermission.Rows[0]["Permission_FromTime"]));
					TimeSpan tsPermission = dtmPermissionToTime.Subtract(dtmPermissionFromTime);
					strUpdateQuery += ",PermissionHrsInMins=N'";
					strUpdateQuery += this.ConvertHoursMinsToMinutes(tsPermission.ToString()) + "'";
					strUpdateQuery += ",PermissionHrs =N'" + Convert.ToString(this.dtPermission.Rows[0]["No_Of_Hours"]).Replace("'", "''") + "'";
				}
				else
				{
					strUpdateQuery += ",PermissionHrsInMins= 0";
					strUpdateQuery += ",PermissionHrs=N'00:00'";
				}
				strUpdateQuery += " WHERE Process_Rec_ID = " + inProcess_Rec_ID;
				if (strUpdateQuery != string.Empty)
				{
					// The finished SQL text is sent as the value of a single parameter, so the
					// procedure receives the whole statement rather than separate column values.
					OleDbParameter prmSQLQuery = new OleDbParameter("@UpdateQuery", strUpdateQuery);
					OleDbParameter[] prmUpdate = { prmSQLQuery };
					this.objDatafunction.SP_Execute(prmUpdate, "Proc_Ta_UpdateProcessedDataForService");
				}
			}
			catch (Exception ex)
			{
				// The record id, employee and date go into the log entry, and the caller carries
				// on with the next record.
				this.WriteErrorToEventLog("DataProcess", "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData3); ProcessRecID : " + inProcess_Rec_ID + "; EmployeeId : " + inEmployee_Id + "; Date : " + inDate + "; Error : " + ex.ToString());
			}
		}
	}
}
