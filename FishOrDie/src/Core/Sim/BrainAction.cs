/*
 * Byte-backed action codes, with None as the zero default value.
 */
namespace FishOrDie.Core.Sim
{
    public enum BrainAction : byte { None, Hop, LungeTelegraph, Lunge, Escape }
}
