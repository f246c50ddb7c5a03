namespace Telreto.FxR
{
    /// <summary>
    /// 인게임 제한 타입.
    /// </summary>
    public enum IngameRestrictionType
    {
        /// <summary>
        /// None is 0 and means no restriction. Values run 0 to 4 in declaration order.
        /// </summary>
        None,
        /// <summary>
        /// 공격 불가.
        /// </summary>
        Attack,
        /// <summary>
        /// 점프 불가.
        /// </summary>
        Jump,
        /// <summary>
        /// 옵션 변경 불가.
        /// </summary>
        Option,
        /// <summary>
        /// 무기 변경 불가.
        /// </summary>
        Weapon
    }
}
