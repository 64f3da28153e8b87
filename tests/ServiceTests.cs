/*
 * Runs the service as a separate process against a freshly reset database and checks what it
 * writes for one waiting row. Each test seeds the row, starts the service, stops it, then reads
 * the tables back; only the run given "155" is expected to write package attendance.
 */
using System;
using System.Data;
using System.Diagnostics;
using Xunit;

namespace TimecheckDataProcess.Tests
{
    public class ServiceTests
    {
        static readonly DateTime Day = Db.Today.AddDays(-1);

        /// <summary>A worked day of E1 whose row waits to be worked out.</summary>
        static void WaitingRow()
        {
            Db.Reset(Day);
            Db.Employee("E1");
            Db.Punch("E1", Day, "09:00", "18:00");
            // The row is inserted without ProcessFlag or HrsWork, which the service is expected to
            // fill in.
            Db.Scalar("INSERT INTO TA_Tbl_ProcessedData (Employee_Id, Employee_Code_Id, ProcessDate) VALUES (1, 'E1', ?)", Day);
        }

        [Fact]
        public void ServiceStartsWorksOutAWaitingRowAndStopsOnSigterm()
        {
            WaitingRow();

            Process host = Db.StartService(1, "");

            Assert.True(Db.Stop(host));
            DataRow row = Db.Processed("E1", Day);
            Assert.Equal(1, row["ProcessFlag"]);
            // The punches from 09:00 to 18:00 span nine hours on the clock, yet the expected
            // HrsWork is 08:00.
            Assert.Equal("08:00", row["HrsWork"]);
            Assert.Null(Db.Row("SELECT * FROM TA_Tbl_PackageAttendance"));
        }

        [Fact]
        public void PackageAttendanceWithPackageId155()
        {
            WaitingRow();

            Db.Stop(Db.StartService(1, "155"));

            DataRow package = Db.Row("SELECT * FROM TA_Tbl_PackageAttendance WHERE Employee_Code_Id = 'E1' AND Attendance_Date = ?", Day);
            Assert.Equal("Present", package["FirstSession"]);
            Assert.Equal("Present", package["SecondSession"]);
            Assert.Equal("9:00 AM", package["InTime"]);
        }
    }
}
