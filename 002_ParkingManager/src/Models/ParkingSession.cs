using System;
using System.Linq;

namespace ParkingManager.Models
{
    public class ParkingSession
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string SpotId { get; set; } = string.Empty;
        public string CarModel { get; set; } = string.Empty;
        public string LicensePlate { get; set; } = string.Empty;
        public string OwnerName { get; set; } = string.Empty;
        public string OwnerPhone { get; set; } = string.Empty;

        // Customer link. CustomerId stays null for walk-up / guest parking.
        public string? CustomerEmail { get; set; }
        public Guid? CustomerId { get; set; }

        public DateTime StartTime { get; set; }
        public DateTime? EndTime { get; set; }
        public DateTime? MonthlyPaidUntil { get; set; }
        public bool IsMonthly { get; set; }
        public bool IsDaily { get; set; }        // Separate daily term (overrides hourly)

        // Floor (0 = first, 1 = second, etc.)
        public int Floor { get; set; }

        // Per-session payment outcome.
        public decimal AmountPaid { get; set; }
        public DataModel.Enums.PaymentMethod Payment { get; set; }

        /// <summary>True once the charge has been confirmed.</summary>
        public bool IsPaid { get; set; }

        /// <summary>Number of loyalty points this payment earned for the customer.</summary>
        public int LoyaltyPointsEarned { get; set; }

        /// <summary>
        /// An open session is measured up to the current local time, so the value grows on each
        /// read.
        /// </summary>
        public TimeSpan Duration => (EndTime.HasValue ? EndTime.Value : DateTime.Now) - StartTime;

        /// <summary>A session runs while it has no end time.</summary>
        public bool IsActive => EndTime == null;

        /// <summary>Set when the session is closed from the map; the server keeps its own state.</summary>
        public ParkingSessionStatus Status { get; set; } = ParkingSessionStatus.Active;

        /// <summary>The fee fixed at check-out by <see cref="CalculateFee"/>; null while the session runs.</summary>
        public decimal? FinalFee { get; set; }

        /// <summary>
        /// Hourly fee for every started hour up to <paramref name="end"/> (at least one hour); a
        /// monthly session has paid in advance and owes nothing here.
        /// </summary>
        public decimal CalculateFee(PricingRule rule, DateTime end)
        {
            // Every started hour counts and the minimum is one hour. For example, 61 minutes gives
            // 2 hours, and zero or negative time gives 1.
            var hours = Math.Max(1, (int)Math.Ceiling((end - StartTime).TotalHours));
            // The fee is also stored on the session, and a monthly session is 0 whatever its
            // duration.
            FinalFee = IsMonthly ? 0m : hours * rule.HourlyRate;
            return FinalFee.Value;
        }

        /// <summary>Plate in comparable form: letters and digits only, upper case ("kr 12-34" gives "KR1234").</summary>
        public static string NormalizeRegistration(string? plate) =>
            new string((plate ?? string.Empty).Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        /// <summary>
        /// Monthly takes precedence over daily when both flags are set.
        /// </summary>
        public string RentalTypeLabel =>
            IsMonthly ? "Mjesečni" : IsDaily ? "Dnevni" : "Satni";

        public string StatusLabel
        {
            get
            {
                // This depends only on MonthlyPaidUntil, so non-monthly sessions show "—". Fewer
                // than 7 days left counts as expiring soon.
                if (MonthlyPaidUntil == null) return "—";
                if (MonthlyPaidUntil < DateTime.Now) return "Isteklo";
                if (MonthlyPaidUntil < DateTime.Now.AddDays(7)) return "Ističe uskoro";
                return "Aktivno";
            }
        }

        public string StatusColor
        {
            get
            {
                // These use the same thresholds as StatusLabel, so change the two together.
                if (MonthlyPaidUntil == null) return "#9E9E9E";
                if (MonthlyPaidUntil < DateTime.Now) return "#F44336";
                if (MonthlyPaidUntil < DateTime.Now.AddDays(7)) return "#FF9800";
                return "#4CAF50";
            }
        }
    }

    public enum ParkingSessionStatus { Active, Completed }
}
