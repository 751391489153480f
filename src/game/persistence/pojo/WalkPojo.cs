/*
 * Shared abstract base for the walk pojos; it adds nothing to Pojo, and CreatePojo never builds it
 * directly.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public abstract class WalkPojo : Pojo
    {
    }
}
