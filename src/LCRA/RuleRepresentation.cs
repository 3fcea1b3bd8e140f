/*
 * Anything that can be converted into a rewriting rule implements this single conversion.
 */
namespace LCRA
{
    interface RuleRepresentation
    {
        RewritingRule ToRewritingRule();
    }
}
