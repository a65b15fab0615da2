namespace Daldatix.PlayTheBall
{
    /// <summary>
    /// 表示一个关卡的成绩信息。
    /// </summary>
    [System.Serializable]
    public struct LevelInfo
    {
        /// <summary>
        /// 一个初始的 <see cref="LevelInfo"/> 实例。
        /// </summary>
        public static readonly LevelInfo initial = new LevelInfo();

        /// <summary>
        /// 是否已经解锁。
        /// </summary>
        public bool unlocked;

        /// <summary>
        /// 获得的总积分数。
        /// </summary>
        public uint credits;

        /// <summary>
        /// 获得的星星水晶数。
        /// </summary>
        public uint stars;

        /// <summary>
        /// 是否已购买提示路径。
        /// </summary>
        public bool tipPathPurchased;
    }
}
