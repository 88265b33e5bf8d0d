/*
 * Runs a fisherman villager as a per-frame state machine. From Idle it either delivers the hut's
 * ready catch to the closest deposit building or picks a random water tile next to the fishing hut
 * and fishes there. A finished catch is carried back to the hut (Store), which only raises the
 * hut's deliveryReady flag; a later DecideAction turns that flag into a Deliver trip. Model
 * visibility and animator layers follow both jobState and the animator's current clips. GetData
 * and ApplyData persist the state and the target tile.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class VillagerJobFisherman : VillagerJob {
    public BuildingFishingHut fishingHut;
    public WorldMapTile targetHarvestTile;

    public GameObject rodModel;
    public GameObject rodFishModel;

    /// <summary>
    /// A catch needs 100 / 3, about 33.3 units of TimeManager time, spent within range.
    /// </summary>
    const float harvestSpeed = 3;

    public FishermanJobState jobState;
    /// <summary>
    /// Drives the animator's "InHarvestRange" bool; true only on frames spent within 7 units of the
    /// target tile.
    /// </summary>
    bool inHarvestRange;

    public GameObject loadModel;
    public Transform rodBaitPos;

    /// <summary>
    /// Animator and models update every frame, including in combat or when dead. Job states only
    /// advance while the character is alive and out of combat.
    /// </summary>
    public override void Update()
    {
        base.Update();
        NullHomeCheck();
        AnimatorLogic();
        ModelLogic();
        DisableLogic();
        if (!character.status.isInCombat && character.status.isAlive)
        {
            JobLogic();
        }
    }
    void JobLogic()
    {
        if (jobState == FishermanJobState.Idle)
        {
            IdleLogic();
        }
        else if (jobState == FishermanJobState.Deliver)
        {
            DeliverLogic();
        }
        else if (jobState == FishermanJobState.Store)
        {
            StoreLogic();
        }
        else if (jobState == FishermanJobState.Harvest)
        {
            HarvestLogic();
        }
    }
    /// <summary>
    /// Callers that move on to another state set jobState after this call, because it forces Idle
    /// and clears progress.
    /// </summary>
    public void ResetJobState()
    {
        inHarvestRange = false;
        decideActionTimer = decideActionDelay;
        jobState = FishermanJobState.Idle;
        jobProgress = 0;
        RefreshNavAgent();
    }
    void IdleLogic()
    {
        if (MoveToIdlePosition())
        {
            DecideActionLogic();
        }
    }
    /// <summary>
    /// A lost destination or a missing path sets deliveryReady on the hut again, because
    /// DecideAction cleared it when starting this trip. The catch is then offered at the next
    /// decision.
    /// </summary>
    void DeliverLogic()
    {
        if (deliveryBuilding == null)
        {
            if (fishingHut != null) fishingHut.status.deliveryReady = true;
            ResetJobState();
            return;
        }
        MoveToBuildingsResult result = villager.MoveToBuilding(deliveryBuilding);
        if (!result.hasPath)
        {
            if (fishingHut != null) fishingHut.status.deliveryReady = true;
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            DeliverResources(deliveryBuilding);
            ResetJobState();
        }
    }
    /// <summary>
    /// Arriving at the hut only marks the catch as ready; nothing is delivered until DecideAction
    /// picks Deliver.
    /// </summary>
    void StoreLogic()
    {
        if (fishingHut == null)
        {
            ResetJobState();
            return;
        }
        MoveToBuildingsResult result = villager.MoveToBuilding(fishingHut.buildingScript);
        if (!result.hasPath)
        {
            ResetJobState();
            return;
        }
        if (result.reached)
        {
            fishingHut.status.deliveryReady = true;
            ResetJobState();
            return;
        }
    }
    /// <summary>
    /// Completion is checked before distance, so on the frame after progress reaches 100 the state
    /// switches to Store without any further movement.
    /// </summary>
    void HarvestLogic()
    {
        if (targetHarvestTile == null)
        {
            ResetJobState();
            return;
        }
        Vector3 tilePos = targetHarvestTile.position;
        if (jobProgress >= 100)
        {
            ResetJobState();
            jobState = FishermanJobState.Store;
            return;
        }
        float distance = character.DistanceFromPosition(tilePos);
        // Within 7 units the fisherman turns instantly toward the tile and adds progress. Farther
        // away it walks, and progress stays where it is.
        if (distance <= 7)
        {
            inHarvestRange = true;
            character.charMove.TurnTowardsPositionInstant(tilePos);
            jobProgress += harvestSpeed * TimeManager.deltaTime;
        }
        else
        {
            inHarvestRange = false;
            Vector3 movePos = tilePos;
            if (fishingHut)
            {
                // Walks to a point 10% of the way from the tile toward the hut entrance instead of
                // the water tile's center. For example, tile (0,0,0) and entrance (10,0,0) give
                // (1,0,0).
                movePos = Vector3.Lerp(tilePos, fishingHut.entrancePosition, .1f);
            }
            if (!character.charAI.MoveToPosition(movePos))
            {
                ResetJobState();
                return;
            }
        }
    }
    /// <summary>
    /// When no water tile is found, the state is left as it was. A missing or disabled hut sets
    /// Idle directly.
    /// </summary>
    public override void DecideAction()
    {
        if (fishingHut == null || fishingHut.status.isDisabled)
        {
            jobState = FishermanJobState.Idle;
            return;
        }
        if (fishingHut.status.deliveryReady)
        {
            deliveryBuilding = Building.GetClosestDepositBuilding(character.myTransform.position);
            if (deliveryBuilding != null)
            {
                jobState = FishermanJobState.Deliver;
                fishingHut.status.deliveryReady = false;
            }
            else
            {
                jobState = FishermanJobState.Idle;
            }
        }
        else
        {
            targetHarvestTile = GetHarvestTile();
            if (targetHarvestTile != null)
            {
                ResetJobState();
                jobState = FishermanJobState.Harvest;
            }
        }
    }
    /// <summary>
    /// Picks uniformly among the hut's non-null surrounding water tiles; integer Random.Range
    /// excludes its upper bound, so indices run 0 to Count-1. Returns null when there is no water
    /// nearby.
    /// </summary>
    WorldMapTile GetHarvestTile()
    {
        if (fishingHut == null)
        {
            return null;
        }
        List<WorldMapTile> waterTiles = new List<WorldMapTile>();
        foreach (WorldMapTile tile in fishingHut.surroundingTiles)
        {
            if (tile != null && tile.isWater)
            {
                waterTiles.Add(tile);
            }
        }
        if (waterTiles.Count > 0)
        {
            return waterTiles[Random.Range(0, waterTiles.Count)];
        }
        return null;
    }
    /// <summary>
    /// Each sound helper skips playback beyond 60 units from the camera. The splash and pull sounds
    /// play at the bait position and also need rodBaitPos.
    /// </summary>
    void PlayRodCastSound()
    {
        if (character.distanceFromCamera > 60f)
        {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("FishermanCastRod", character.myTransform.position);
    }
    void PlayCastSplashSound()
    {
        if (rodBaitPos == null || (character.distanceFromCamera > 60f))
        {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("FishermanCastSplash", rodBaitPos.position);
    }
    void PlayRodPullSound()
    {
        if (rodBaitPos == null || (character.distanceFromCamera > 60f))
        {
            return;
        }
        MasterAudio.PlaySound3DAtVector3AndForget("FishermanRodPull", rodBaitPos.position);
    }
    /// <summary>
    /// rodFish is true while the current or next animator state is "HarvestEnd", which keeps the
    /// rod and the fish-on-rod model visible through the end animation. The load model is hidden
    /// whenever a harvest clip plays, even in Store or Deliver.
    /// </summary>
    void ModelLogic()
    {
        bool rodFish = false;
        if (character.charAnim.animState.IsName("HarvestEnd") || character.charAnim.nextAnimState.IsName("HarvestEnd"))
        {
            rodFish = true;
        }
        bool harvest = character.charAnim.animState.IsName("Harvest");
        if (rodModel)
        {
            if (jobState == FishermanJobState.Harvest || rodFish || harvest)
            {
                rodModel.SetActive(true);
            }
            else
            {
                rodModel.SetActive(false);
            }
        }
        if (rodFishModel)
        {
            rodFishModel.SetActive(rodFish);
        }
        if (loadModel)
        {
            bool showLoad = false;
            if (jobState == FishermanJobState.Store || jobState == FishermanJobState.Deliver)
            {
                showLoad = true;
            }
            if (rodFish || harvest)
            {
                showLoad = false;
            }
            loadModel.SetActive(showLoad);
        }
    }
    /// <summary>
    /// Layer 1 is at full weight only in Harvest and layer 2 only in Store or Deliver. Both are set
    /// every frame, so leaving a state drops its layer to zero.
    /// </summary>
    void AnimatorLogic()
    {
        Animator animator = character.animator;
        animator.SetBool("InHarvestRange", inHarvestRange);
        bool harvest = false;
        if (jobState == FishermanJobState.Harvest)
        {
            harvest = true;
        }
        animator.SetBool("Harvest", harvest);
        float harvestWeight = 0;
        float carryWeight = 0;
        if (jobState == FishermanJobState.Deliver || jobState == FishermanJobState.Store)
        {
            carryWeight = 1;
        }
        else if (jobState == FishermanJobState.Harvest)
        {
            harvestWeight = 1;
        }
        animator.SetLayerWeight(1, harvestWeight);
        animator.SetLayerWeight(2, carryWeight);
    }
    /// <summary>
    /// Checked each frame before JobLogic; a disabled hut cancels any non-Idle state.
    /// </summary>
    void DisableLogic()
    {
        if (fishingHut != null)
        {
            if (fishingHut.status.isDisabled && jobState != FishermanJobState.Idle)
            {
                ResetJobState();
            }
        }
    }
    public override VillagerJobData GetData()
    {
        VillagerJobData data = base.GetData();
        if (data == null)
        {
            return null;
        }
        data.jobState = (int)jobState;
        // The tile is written only when a target is set; with a null target, targetWorkTile stays
        // as the base data left it.
        if (targetHarvestTile != null)
        {
            data.targetWorkTile = TileCoord.GetCoord(targetHarvestTile);
        }
        return data;
    }
    public override void ApplyData(VillagerJobData data)
    {
        if (data == null)
        {
            return;
        }
        base.ApplyData(data);
        // jobState is cast only when the stored integer is not greater than the count of
        // FishermanJobState values. The target tile is restored whatever the state.
        if (System.Enum.GetValues(typeof(FishermanJobState)).Length >= data.jobState)
        {
            jobState = (FishermanJobState)data.jobState;
        }
        targetHarvestTile = data.targetWorkTile.GetTile();
    }
}
