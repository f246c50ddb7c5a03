/// <summary>
/// Reasons a purchase can fail; a user cancel is kept apart from API errors.
/// </summary>
public enum MarketErrorCode
{
    Canceled,
    ApiErrorByNetwork,
    ApiErrorByDuplicatePayment,
    ApiErrorByInvalidRequest,
    ApiErrorUnknown,
    Unknown,
}
