/*
 * Commission kinds; None is zero and therefore the default, then Crystal and Ruby.
 */
namespace Telreto.FxR
{
    public enum CommissionType
    {
        None,
        Crystal,
        Ruby,
    }
}
