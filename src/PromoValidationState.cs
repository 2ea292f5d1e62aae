/*
 * The outcome of Promotions.Validate for a code.
 */
public enum PromoValidationState
{
    Valid,
    Redeemed,
    Expired,
    Invalid
}
