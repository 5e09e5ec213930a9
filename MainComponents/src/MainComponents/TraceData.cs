namespace MainComponents
{
    /// <summary>
    /// Stores information about a trace.
    /// </summary>
    public class TraceData
    {
        /// <summary>
        /// Position of the trace on the grid.
        /// </summary>
        public Cell cell;

        /// <summary>
        /// Direction of the trace.
        /// </summary>
        public Cell direction;

        /// <summary>
        /// Team the trace belongs to.
        /// </summary>
        public int team;

        /// <summary>
        /// Time when the trace was created.
        /// </summary>
        public int time;
    }
}
