namespace App.Updater
{
    /// <summary>
    /// 更新類別
    /// </summary>
    public enum UpdateResult
    {
        /// <summary>
        /// Zero is the default, so an outcome not yet set reads None.
        /// </summary>
        None = 0,
        /// <summary>
        /// 更新失敗
        /// </summary>
        Fail,
        /// <summary>
        /// 更新成功
        /// </summary>
        Success
    }
}
