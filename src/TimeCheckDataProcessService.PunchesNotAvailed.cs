using System;
using System.Data;
using System.Data.OleDb;
using System.Net.Mail;
using System.ServiceProcess;
namespace TimecheckDataProcess
{
	public partial class TimeCheckDataProcessService : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// Maps a status flag to its display text; an unknown flag or null gives an empty string.
		/// </summary>
		private string getAttendanceStatusUsingFlag(string strflag)
		{
			string result = "";
			string text = strflag;
			if (text != null)
			{
				if (text == "H")
				{
					result = "Holiday";
				}
				else if (text == "A")
				{
					result = "Absent";
				}
				else if (text == "WO")
				{
					result = "Weekly Off";
				}
				else if (text == "P")
				{
					result = "Present";
				}
			}
			return result;
		}
		
		/// <summary>
		/// Writes the processed-attendance row for a day with no punches. Precedence: holiday, then
		/// weekly off (shift -1 or additional weekly off), then an applied leave, otherwise absent.
		/// Punch, late/early, overtime and worked-hour columns are always reset to zero or NULL.
		/// </summary>
		private void UpdateAttendance_PunchesNotAvailed(long inProcess_Rec_ID, int inEmployee_Id, string inEmployee_Code_Id, string inDate, bool isTempWeekday, int intYearSettingId, int intShiftId, DateTime dtmDate, DataTable dtShift, DateTime dtmWorkHrs, string strWorkHrs, int isAdditionalWeeklyOff, int HolidayId, DataTable dtLeave, int EarlyEntryCalc, int lateExitCalc, string strLeaveCode, string strLeaveCategory)
		{
			// TotalDays is 1 for a full day and 0.5 for a session leave.
			double num = 1.0;
			string text = "Absent";
			string text2 = "Absent";
			string text3 = "Absent";
			string leaveType = "";
			string empty = string.Empty;
			string value = string.Empty;
			string value2 = string.Empty;
			if (dtShift.Rows.Count > 0)
			{
				if (dtShift.Rows[0]["Shift_StartTime"] != DBNull.Value && Convert.ToString(dtShift.Rows[0]["Shift_StartTime"]) != string.Empty)
				{
					value = Convert.ToString(dtShift.Rows[0]["Shift_StartTime"]);
				}
				if (dtShift.Rows[0]["Shift_EndTime"] != DBNull.Value && Convert.ToString(dtShift.Rows[0]["Shift_EndTime"]) != string.Empty)
				{
					value2 = Convert.ToString(dtShift.Rows[0]["Shift_EndTime"]);
				}
			}
			this.dtPermission = new DataTable();
			// Holiday outranks weekly off, so a holiday on an off day is stored as "Holiday" and
			// no leave or permission is looked at.
			if (HolidayId != 0 || intShiftId == -1 || isAdditionalWeeklyOff == 1)
			{
				if (HolidayId != 0)
				{
					text = this.getAttendanceStatusUsingFlag("H");
				}
				else if (intShiftId == -1 || isAdditionalWeeklyOff == 1)
				{
					text = this.getAttendanceStatusUsingFlag("WO");
				}
				text3 = text;
				text2 = text;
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
							if (int.Parse(Convert.ToString(dtLeave.Rows[0]["LeaveType_id"])) > 0)
							{
								leaveType = this.GetLeaveType(int.Parse(Convert.ToString(dtLeave.Rows[0]["LeaveType_id"])));
								if (leaveType != string.Empty)
								{
									string text4 = this.strLeaveDay;
									if (text4 != null)
									{
										if (text4 == "Full Day")
										{
											num = 1.0;
											text2 = leaveType;
											text3 = leaveType;
										}
										else if (text4 == "First Session")
										{
											text2 = leaveType;
											// A first-session leave means only the second half is
											// worked, so expected hours become the second-half
											// hours, and the reverse for a second-session leave.
											// Both need a shift row; an empty dtShift throws here.
											dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_SecondHalfWorkingHours"]);
											num = 0.5;
										}
										else if (text4 == "Second Session")
										{
											text3 = leaveType;
											num = 0.5;
											dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_FirstHalfWorkingHours"]);
										}
									}
									// Overall attendance takes the leave name even for half-day
									// leave, while FN/AN codes mark just the session taken.
									text = leaveType;
								}
							}
							else
							{
								if (this.strLeaveDay == "Full Day")
								{
									num = 1.0;
								}
								// A leave row without a positive LeaveType_id falls back to its
								// own Type text, and the session codes stay "Absent".
								text = Convert.ToString(dtLeave.Rows[0]["Type"]);
							}
						}
					}
					else
					{
						text = strLeaveCategory;
						string text4 = this.strLeaveDay;
						if (text4 != null)
						{
							if (text4 == "Full Day")
							{
								num = 1.0;
								text2 = strLeaveCategory;
								text3 = strLeaveCategory;
							}
							else if (text4 == "First Session")
							{
								text2 = strLeaveCategory;
								num = 0.5;
								dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_SecondHalfWorkingHours"]);
							}
							else if (text4 == "Second Session")
							{
								text3 = strLeaveCategory;
								num = 0.5;
								dtmWorkHrs = Convert.ToDateTime(dtShift.Rows[0]["Shift_FirstHalfWorkingHours"]);
							}
						}
					}
				}
				this.ResetBonusLeave(inEmployee_Code_Id, dtmDate);
			}
			else
			{
				// A shift id of 0 or below with no holiday or leave leaves attendance empty, which
				// is stored as "Absent" below.
				if (intShiftId > 0)
				{
					text = this.getAttendanceStatusUsingFlag("A");
					text3 = text;
					text2 = text;
					this.ResetBonusLeave(inEmployee_Code_Id, dtmDate);
				}
				else
				{
					text = string.Empty;
				}
				// Permission is looked up only on this branch; the other branches write none.
				this.dtPermission = this.CheckPermissionAppliedorNot(inEmployee_Code_Id, dtmDate);
				if (this.dtPermission.Rows.Count > 0 && this.dtPermission.Rows[0]["No_Of_Hours"] != DBNull.Value && this.dtPermission.Rows[0]["No_Of_Hours"].ToString() != string.Empty)
				{
					// Granted permission hours shorten the expected work hours, e.g. 08:00 with a
					// 01:30 permission leaves 06:30. Only the time-of-day part of No_Of_Hours is
					// subtracted.
					dtmWorkHrs = Convert.ToDateTime(dtmWorkHrs.Subtract(Convert.ToDateTime(this.dtPermission.Rows[0]["No_Of_Hours"].ToString()).TimeOfDay));
				}
			}
			try
			{
				// Text values are quoted by doubling single quotes because the whole statement is
				// passed as one string to the procedure; numeric values are appended directly.
				string text5 = string.Concat(new object[]
				{
					"UPDATE TA_Tbl_ProcessedData SET Shift_Id=",
					intShiftId,
					",TotalDays=",
					num,
					",LeaveCode =N'",
					strLeaveCode.Replace("'", "''"),
					"',ProcessFlag = 1,Status = NULL,"
				});
				if (text == string.Empty)
				{
					text5 += "Attendance = N'Absent',";
					text5 = text5 + " FNAttendanceCode=N'" + text2.Replace("'", "''") + "' , ANAttendanceCode=N'" + text3.Replace("'", "''") + "',";
				}
				else
				{
					text5 = text5 + "Attendance = N'" + text.Replace("'", "''") + "',";
					text5 = text5 + " FNAttendanceCode=N'" + text2.Replace("'", "''") + "' , ANAttendanceCode=N'" + text3.Replace("'", "''") + "',";
				}
				text5 += "InTime =N'00:00',LateIn=N'00:00',LateInMins=0,Inpunch=NULL,Indate=NULL,";
				text5 += "OutTime =N'00:00',EarlyOut=N'00:00',EarlyOutMins=0,HrsExtra=N'00:00',ExtraMins=0,OtMins=0,OvertimeStatus=NULL,NormOT=N'00:00',OffOT=N'00:00',HolOT=N'00:00',Outdate=NULL,Outpunch=NULL,";
				if (intShiftId > 0)
				{
					string text6 = string.Empty;
					string text7 = string.Empty;
					// Full-day leave zeroes expected hours before the temporary-weekday or
					// computed value is considered.
					if (this.strLeaveDay == "Full Day")
					{
						text5 += "WorkHrs =N'00:00'";
					}
					else if (isTempWeekday)
					{
						text5 = text5 + "WorkHrs =N'" + (strWorkHrs ?? string.Empty).Replace("'", "''") + "'";
					}
					else
					{
						// Pads hour and minute to two digits, e.g. 7:5 becomes "07:05".
						text6 = ((dtmWorkHrs.Hour.ToString().Length > 1) ? dtmWorkHrs.Hour.ToString() : ("0" + dtmWorkHrs.Hour.ToString()));
						text7 = ((dtmWorkHrs.Minute.ToString().Length > 1) ? dtmWorkHrs.Minute.ToString() : ("0" + dtmWorkHrs.Minute.ToString()));
						text5 = text5 + "WorkHrs =N'" + text6 + ":" + text7 + "'";
					}
					if (value != "")
					{
						text5 = text5 + ",Shift_StartTime =N'" + value.Replace("'", "''") + "'";
					}
					if (value2 != "")
					{
						text5 = text5 + ",Shift_EndTime =N'" + value2.Replace("'", "''") + "'";
					}
				}
				else
				{
					// Without a positive shift there are no expected hours or shift times, so they
					// are set to NULL.
					text5 += "WorkHrs = NULL";
					text5 += ",Shift_StartTime = NULL";
					text5 += ",Shift_EndTime = NULL";
				}
				// Only a flag value of 1 is kept; any other value is written as 0.
				text5 = string.Concat(new object[]
				{
					text5,
					",EarlyEntry =",
					(EarlyEntryCalc == 1) ? EarlyEntryCalc : 0
				});
				text5 = string.Concat(new object[]
				{
					text5,
					",LateExit = ",
					(lateExitCalc == 1) ? lateExitCalc : 0
				});
				text5 += ",HrsWork =N'00:00',HrsOT =N'00:00'";
				text5 += ",HrsLess =N'00:00',LessHoursInMins=0";
				text5 += ",BreakHrs =N'00:00'";
				text5 += ",LunchHrs =N'00:00'";
				text5 += ",HoursWorkInMins =N'0'";
				text5 += ",BreakHrsInMins =N'0'";
				text5 += ",LunchHrsInMins =N'0',WorkHoursInMins=0";
				text5 = text5 + ",YearSettingId =N'" + intYearSettingId + "'";
				if (this.dtPermission.Rows.Count > 0)
				{
					// Permission minutes are taken from the to/from time span, while PermissionHrs
					// stores No_Of_Hours as given, so the two may differ.
					DateTime dateTime = Convert.ToDateTime(Convert.ToString(this.dtPermission.Rows[0]["Permission_ToTime"]));
					DateTime dateTime2 = Convert.ToDateTime(Convert.ToString(this.dtPermission.Rows[0]["Permission_FromTime"]));
					TimeSpan timeSpan = dateTime.Subtract(dateTime2);
					text5 += ",PermissionHrsInMins=N'";
					text5 = text5 + this.ConvertHoursMinsToMinutes(timeSpan.ToString()) + "'";
					text5 = text5 + ",PermissionHrs =N'" + Convert.ToString(this.dtPermission.Rows[0]["No_Of_Hours"]).Replace("'", "''") + "'";
				}
				else
				{
					text5 += ",PermissionHrsInMins= 0";
					text5 += ",PermissionHrs=N'00:00'";
				}
				text5 = text5 + " WHERE Process_Rec_ID = " + inProcess_Rec_ID;
				if (text5 != string.Empty)
				{
					OleDbParameter value3 = new OleDbParameter("@UpdateQuery", text5);
					OleDbParameter[] value4 = new OleDbParameter[]
					{
						value3
					};
					this.objDatafunction.SP_Execute(value4, "Proc_Ta_UpdateProcessedDataForService");
				}
			}
			catch (Exception exception)
			{
				string sourcefunction = "DataProcess";
				string str = "function : NonFlexibleHoursCalculation(UPDATE TA_Tbl_ProcessedData3); ProcessRecID : ";
				long num2 = inProcess_Rec_ID;
				string str2 = "; EmployeeId : ";
				int num3 = inEmployee_Id;
				string str3 = "; Date : ";
				string str4 = inDate;
				string str5 = "; Error : ";
				this.WriteErrorToEventLog(sourcefunction, str + num2 + str2 + num3 + str3 + str4 + str5 + exception.ToString());
			}
		}
	}
}
