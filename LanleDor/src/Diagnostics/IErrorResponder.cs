using LanleDor.Core;

namespace LanleDor.Diagnostics
{
    /// <summary>
    /// Tells the user of an error and sets <see cref="ErrorEventArgs.Action"/> to the response chosen.
    /// </summary>
    public interface IErrorResponder
    {
        void Respond(ErrorEventArgs e, ErrorResolutionContext context, UserDamageLevel damageLevel);
    }
}
