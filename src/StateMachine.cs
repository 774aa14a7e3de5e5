/// <summary>
/// LZMA's coder state: 12 states that remember the kinds of the last packets. States 0 to 6 follow
/// a literal, 7 to 11 follow a match, a rep match or a short rep.
/// </summary>
internal static class StateMachine
{
    /// <summary>
    /// Distance slots have four model sets, chosen by the match length: 2, 3, 4, and 5 or more.
    /// </summary>
    public static uint GetLenToPosState(uint len)
    {
        len -= 2u;
        if (len < 4u)
        {
            return len;
        }
        return 3u;
    }

    internal struct LzState
    {
        public uint Index;

        public void Init()
        {
            this.Index = 0;
        }

        /// <summary>
        /// For example, a literal after a match (state 7) leads to 4, and two more literals to 1
        /// and then 0.
        /// </summary>
        public void UpdateChar()
        {
            if (this.Index < 4u)
            {
                this.Index = 0;
            }
            else if (this.Index < 10u)
            {
                this.Index -= 3u;
            }
            else
            {
                this.Index -= 6u;
            }
        }

        public void UpdateMatch()
        {
            this.Index = (this.Index < 7u) ? 7u : 10u;
        }

        public void UpdateRep()
        {
            this.Index = (this.Index < 7u) ? 8u : 11u;
        }

        public void UpdateShortRep()
        {
            this.Index = (this.Index < 7u) ? 9u : 11u;
        }

        public bool IsCharState()
        {
            return this.Index < 7u;
        }
    }
}
