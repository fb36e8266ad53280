/*
 * Star objectives for a village, with None = -1 for no star.
 */
using UnityEngine;
using static VillageGameModel;

public enum VillageObjective
{
    None = -1,
    Star1 = 0,
    Star2 = 1,
    Star3 = 2
}
