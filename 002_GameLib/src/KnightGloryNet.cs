/*
 * Declares an empty network handler type that derives from GameNetBase.
 */
using HonorCore.Net;

namespace GameLib
{
    public class KnightGloryNet :GameNetBase
    {
    }
}
