// The game's Prefab_List enum: named indexes into Engine.RandomPrefabs (clear of the literal indexes 0, 1, 3, 10, 11, 12).
public enum Prefab_List
{
    RANDOM_SLOT = 4,
    RANDOM_LOCKED = 5,
    RANDOM_EMPTY = 6,
    ABILITIES = 7
}
