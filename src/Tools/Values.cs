namespace dordanix.Tools
{
    public static class Values
    {
        /// <summary>
        /// percent per cent of value, e.g. 10 of 250 gives 25.
        /// </summary>
        public static int GetPercent(int value, int percent)
        {
            return value * percent / 100;
        }
    }
}
