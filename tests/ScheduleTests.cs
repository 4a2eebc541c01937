/*
 * Checks how ScheduledBackup picks its next run time for each frequency, measured against today's
 * date so that the expected values move with the calendar. Next builds a backup on a fresh drive
 * with every weekday and a midnight time, lets each test change fields through its callback, then
 * calls ComputeNextbackup and returns NextBackupTime. FirstSunday gives the reference day for the
 * week-of-month case. Midnight today already counts as passed, so each expected value is the first
 * matching moment after today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BackupLibrary2;
using LandaRix;
using Xunit;

namespace Tests
{
    public class ScheduleTests
    {
        private static readonly List<DayOfWeek> AllDays = Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToList();

        /// <summary>
        /// The callback runs after the defaults are set, so its values win, and before
        /// ComputeNextbackup, which reads them; a callback that sets nothing leaves the all-days,
        /// midnight schedule.
        /// </summary>
        private static DateTime Next(BackupFrequency frequency, Action<ScheduledBackup> set)
        {
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full);
            backup.Frequency = frequency;
            backup.Time = "00:00:00";
            backup.Days = AllDays;
            set(backup);
            backup.ComputeNextbackup();
            return backup.NextBackupTime;
        }

        private static DateTime FirstSunday(DateTime month)
        {
            DateTime day = new DateTime(month.Year, month.Month, 1);
            while (day.DayOfWeek != DayOfWeek.Sunday)
                day = day.AddDays(1);
            return day;
        }

        [Fact]
        public void DailyAndWeeklyTakeTheNextChosenDayAtTheTime()
        {
            // Every day is allowed at midnight, and today's midnight is already behind, so the
            // next run is tomorrow at 00:00.
            Assert.Equal(DateTime.Today.AddDays(1), Next(BackupFrequency.Daily, b => { }));
            DateTime inTwoDays = DateTime.Today.AddDays(2);
            Assert.Equal(inTwoDays.AddHours(12), Next(BackupFrequency.Weekly, b =>
            {
                b.Days = new List<DayOfWeek> { inTwoDays.DayOfWeek };
                b.Time = "12:00:00";
            }));
        }

        [Fact]
        public void BiWeeklyMovesAWeekWhenTheWeekParityDiffers()
        {
            DateTime tomorrow = DateTime.Today.AddDays(1);
            // The week number of tomorrow is counted with weeks starting on Sunday and the first
            // full week as week one, and its parity reaches the backup through DayOfMonth.
            // Example: week 23 gives parity 1, so DayOfMonth 1 keeps tomorrow and DayOfMonth 0
            // moves the run seven days on.
            int parity = new System.Globalization.GregorianCalendar().GetWeekOfYear(tomorrow,
                System.Globalization.CalendarWeekRule.FirstFullWeek, DayOfWeek.Sunday) % 2;
            Assert.Equal(tomorrow, Next(BackupFrequency.Bi_Weekly, b => b.DayOfMonth = parity));
            Assert.Equal(tomorrow.AddDays(7), Next(BackupFrequency.Bi_Weekly, b => b.DayOfMonth = 1 - parity));
        }

        [Fact]
        public void MonthlyByDayRollsIntoTheNextMonthAndYear()
        {
            DateTime today = DateTime.Today;
            // AddMonths carries December into January of the next year; even on the first, today's
            // midnight has passed, so this month's first never qualifies.
            DateTime nextMonth = new DateTime(today.Year, today.Month, 1).AddMonths(1);
            Assert.Equal(nextMonth, Next(BackupFrequency.Monthly, b => b.DayOfMonth = 1));
        }

        [Fact]
        public void MonthlyDayPastTheMonthEndTakesTheLastDay()
        {
            DateTime today = DateTime.Today;
            DateTime lastThisMonth = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month));
            DateTime nextMonth = new DateTime(today.Year, today.Month, 1).AddMonths(1);
            // Day 31 is clamped to the month's length. Example: on 10 April the run is 30 April;
            // on 30 April that midnight has passed, so it becomes 31 May.
            DateTime expected = today < lastThisMonth ? lastThisMonth
                : new DateTime(nextMonth.Year, nextMonth.Month, DateTime.DaysInMonth(nextMonth.Year, nextMonth.Month));
            Assert.Equal(expected, Next(BackupFrequency.Monthly, b => b.DayOfMonth = 31));
        }

        [Fact]
        public void MonthlyByWeekTakesTheChosenDayOfThatWeek()
        {
            DateTime today = DateTime.Today;
            DateTime first = FirstSunday(today);
            // Week 1 with only Sunday gives this month's first Sunday while it is still ahead,
            // otherwise the first Sunday of next month, also when today is that Sunday.
            DateTime expected = today < first ? first : FirstSunday(new DateTime(today.Year, today.Month, 1).AddMonths(1));
            Assert.Equal(expected, Next(BackupFrequency.Monthly, b =>
            {
                b.UseWeek = true;
                b.Week = 1;
                b.Days = new List<DayOfWeek> { DayOfWeek.Sunday };
            }));

            // February 2027 ends on the Sunday that starts its last week, so its Monday is in March.
            string drive = Fixture.NewDrive();
            ScheduledBackup backup = Fixture.Backup(Fixture.Settings(drive), drive, BackupType.Full);
            backup.Time = "00:00:00";
            backup.Days = new List<DayOfWeek> { DayOfWeek.Monday };
            // GetNextMonthDay is private, so it is found by name through reflection; renaming it
            // or changing its three int parameters breaks this call only at run time.
            Assert.Equal(new DateTime(2027, 3, 1), typeof(ScheduledBackup).GetMethod("GetNextMonthDay", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(backup, new object[] { 2027, 2, 6 }));
        }

        [Fact]
        public void YearlyOnAPassedDayIsNextYear()
        {
            DateTime today = DateTime.Today;
            Assert.Equal(new DateTime(today.Year + 1, today.Month, 1), Next(BackupFrequency.Yearly, b =>
            {
                b.Month = (Months)today.Month;
                b.DayOfMonth = 1;
            }));
        }

        [Fact]
        public void ManualAndStartUpHaveNoTime()
        {
            // A default DateTime means the schedule holds no time for these frequencies.
            Assert.Equal(new DateTime(), Next(BackupFrequency.Manual, b => { }));
            Assert.Equal(new DateTime(), Next(BackupFrequency.OnStartUp, b => { }));
        }
    }
}
