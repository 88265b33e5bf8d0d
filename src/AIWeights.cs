using System;
using UnityEngine;

//Chance and weights used for AI characters
[Serializable]
public class AIWeights {

    /// <summary>
    /// When true, customAttackDelay replaces the default 1 to 3 second attack delay.
    /// </summary>
    public bool useCustomAttackDelay = false;
    public Vector2 customAttackDelay = new Vector2();
    public float comboChance;
    public float attackRunChance;
    public bool hasDodging = false;
    public float dodgeChance;
    public bool hasAttackDashing = false;
    public float attackDashChance;
    public bool useCustomRelocation = false;
    public float customRelocationChance;
    public float customRelocationDistance;
    public Vector2 customRelocationDelay = new Vector2();
    public bool noSideMovement = false;

    //Delay between each attack
    float minAttackDelay = 1f;
    float maxAttackDelay = 3f;
    public float attackDelay {
        get {
            if (!useCustomAttackDelay) {
                // Float Random.Range includes both ends, so this gives 1 to 3 seconds.
                return UnityEngine.Random.Range(minAttackDelay, maxAttackDelay);
            }
            else {
                // customAttackDelay.x is the lower bound and y the upper.
                return UnityEngine.Random.Range(customAttackDelay.x, customAttackDelay.y);
            }
        }
    }

    //Delay between each dodge/evade
    public float dodgeTimerDelay {
        get {
            return UnityEngine.Random.Range(0.1f, 0.3f);
        }
    }

    //Delay between each attack dash/gap
    public float attackDashDelay {
        get {
            return UnityEngine.Random.Range(0.1f, 0.3f);
        }
    }

    //Delay between each relocation to a random location
    float minRelocationDelay = 8f;
    float maxRelocationDelay = 16f;
    public float relocationDelay {
        get {
            if (useCustomRelocation) {
                return UnityEngine.Random.Range(customRelocationDelay.x, customRelocationDelay.y);
            }
            else {
                return UnityEngine.Random.Range(minRelocationDelay, maxRelocationDelay);
            }
        }
    }

    //Delay between updates to get closest target
    float minTargetUpdateDelay = 2f;
    float maxTargetUpdateDelay = 10f;
    public float targetUpdateDelay {
        get {
            return UnityEngine.Random.Range(minTargetUpdateDelay, maxTargetUpdateDelay);
        }
    }

    //Delay between choosing a different move pattern
    float minDecideMovementDelay = 0.5f;
    float maxDecideMovementDelay = 1f;
    public float decideMovementDelay {
        get {
            return UnityEngine.Random.Range(minDecideMovementDelay, maxDecideMovementDelay);
        }
    }

    //Weights to help choose a target to attack
    public static float TargetAttackerCountWeight(Character attacker, Character target) {
        // A null attacker or target adds nothing to the target score.
        if (attacker == null || target == null)
            return 0f;

        float weight = 0f;

        CharacterAI attAI = attacker.charAI;
        CharacterAI tarAI = target.charAI;
        if (attAI == null || tarAI == null)
            return 0f;

        //Update called every time to make sure no null are in there
        tarAI.UpdateAttackers();

        //Get count of attackers already attacking this target, weigh by their radius
        foreach (Character att in tarAI.attackers) {
            // The asking attacker is skipped, so it never counts as crowding its own target.
            if (att == attacker)
                continue;

            // Each other attacker adds 3 times its radius, jittered by ±20%. Two attackers of
            // radius 0.5 add about 2.4 to 3.6, and the jitter breaks ties between equally crowded
            // targets.
            weight += att.characterRadius * (3f * UnityEngine.Random.Range(0.8f, 1.2f));
        }
        return weight;
    }
    public static float TargetDistanceWeight(Character attacker, Character target) {
        if (attacker == null || target == null)
            return 0f;

        float dist = attacker.DistanceFromCharacter(target);

        // Distance 10 gives a weight between 8 and 12, so targets at similar distances swap order
        // at random.
        return dist * UnityEngine.Random.Range(0.8f, 1.2f);
    }
    public float attackerTargetWeight {
        get {
            // Random 5 to 10 on each read; callers get a new value every time.
            return UnityEngine.Random.Range(5f, 10f);
        }
    }
}
