/*
 * Four stored value kinds, INTEGER, LONG, FLOAT and STRING, valued 0 to 3.
 */
namespace game.persistence.pojo
{
    public enum PojoDataType
    {
        INTEGER, LONG, FLOAT, STRING
    }

}
