/*
 * Two mask kinds by declaration order: BLOCK is 0 and BLOCK_DOWN is 1.
 */
namespace game.tile
{
    public enum MaskType
    {
        BLOCK, BLOCK_DOWN
    }
}
