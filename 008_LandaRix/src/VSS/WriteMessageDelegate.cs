/*
 * Declares a callback type that takes one message string.
 */
namespace LandaRix.VSS
{
    public delegate void WriteMessageDelegate(string msg);
}
