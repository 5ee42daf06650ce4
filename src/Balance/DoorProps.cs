namespace Balance
{
    /// <summary>
    /// A door between rooms or to the street, with its opening and closing sounds.
    /// </summary>
    public class DoorProps : CommonProps
    {
        public SoundConfig OpenSound;

        public SoundConfig CloseSound;

        /// <summary>
        /// Share of the door animation (0..1) after which the sound starts.
        /// </summary>
        public float delay;
    }
}
