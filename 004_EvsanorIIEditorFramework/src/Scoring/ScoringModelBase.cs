/*
 * Empty common base class for the scoring models; it declares no members.
 */
namespace Evsanor.IIEditor.Framework.Scoring
{
    public class ScoringModelBase
    {
    }
}
