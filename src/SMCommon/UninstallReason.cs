namespace SMCommon
{
    /// <summary>
    /// The values are fixed at 0 to 2 because a stored or passed number must keep mapping to the
    /// same reason.
    /// </summary>
    public enum UninstallReason
    {
        /// <summary>
        /// 제거
        /// </summary>
        UnistallProduct = 0,
        /// <summary>
        /// 만료로인한제거
        /// </summary>
        ExpiredLicense = 1,
        /// <summary>
        /// 수리설치
        /// </summary>
        Repair = 2,
    }

}
