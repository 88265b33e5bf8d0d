/*
 * Percent roll: chance 25 passes for integer rolls 0 through 25, that is 26 of the 100 possible
 * outcomes.
 */
using System;
using UnityEngine.UI;

public class RandomChance {
    
    public static bool ChanceCheck(float chance) {
        if (chance >= UnityEngine.Random.Range(0, 100)) {
            return true;
        }
        return false;
    }

}
