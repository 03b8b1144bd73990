/*
 * Enumerations that classify facets by the kind of value they restrict, and the comparison a
 * restriction applies to a value.
 */
namespace Privavel.Factic
{
    public enum FacetType
    {
        SimpleObjectHierarchy,
        EnumeratedHierarchy,
        StringLiteral,
        AbsoluteDateLiteral,
        RelativeDateLiteral,
        FloatLiteral,
        IntegerLiteral,
        AggregateCount
    }

    public enum IntervalType
    {
        Equal,
        Smaller,
        SmallerOrEqual,
        Greater,
        GreaterOrEqual,
        Interval
    }
}
