namespace Telreto.FxR
{
    public enum FeverType
    {
        /// <summary>
        /// UNKNOWN is 0, so an unset fever type reads as UNKNOWN.
        /// </summary>
        UNKNOWN,
        RUBY,
        TRAINING,
        GOTCHA,
        INCREASE_EXP,     // 공용 경험치 증폭.
		REDUCE_AP,		  // 공용 행동력 감소.
    }
}
