namespace Quaritro
{
    public class StaminaDto
    {
        public int current { get; set; }

        /// <summary>
        /// Parsed with int.Parse and float.Parse, so non-numeric text throws; floats are read with
        /// the invariant culture's '.' decimal separator.
        /// </summary>
        public string max { set { max_stamina = int.Parse(value); } }
        public int max_stamina { get; set; }

        public string max_recovery_second { set { max_recovery_time = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); } }
        public float max_recovery_time { get; set; }

        public string recovery_second { set { recovery_time = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture); } }
        public float recovery_time { get; private set; }
    }
}
