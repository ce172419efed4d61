// Engine stand-in (UnityEngine): Random, Unity's static random number generator (seedable).
using System;

namespace UnityEngine
{
    public sealed class Random
    {
    }
}
