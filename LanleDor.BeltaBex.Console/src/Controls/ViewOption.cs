/*
 * Seven view choices listed alphabetically, with All among them.
 */
namespace LanleDor.BeltaBex.Console.Controls
{
    public enum ViewOption
    {
        Ad,
        All,
        Di,
        Emergency,
        Fcc,
        Lhl,
        Lightning
    }
}
