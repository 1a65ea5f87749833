/*
 * Maps the r20, r25 and r35 roll-off values to codes 1 to 3, with 0 for NotDefined.
 */
namespace BaseTypes
{
    public enum ERollOffValues
    {
        NotDefined = 0,
        r20 = 1,
        r25 = 2,
        r35 = 3
    };
}
