using LanleDor.Core;

namespace LanleDor.Diagnostics
{
    /// <summary>
    /// Sends a problem report to the maker.
    /// </summary>
    public interface IErrorReportSubmissionProvider
    {
        void Submit(ProblemReport report);
    }
}
