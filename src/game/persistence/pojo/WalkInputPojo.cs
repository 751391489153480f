/*
 * Walk behaviour that adds no data beyond Pojo; CreatePojo rebuilds it from its type name.
 */
using System;

namespace game.persistence.pojo
{
    [Serializable]
    public class WalkInputPojo : WalkPojo
    {
    }
}
