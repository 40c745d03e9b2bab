/*
 * Drives one moving stacking block. Awake counts it in the game, picks its properties by cycling
 * through the mode's allowed list, and subscribes to touch and fall events. Each physics step it
 * sweeps back and forth between start and target or spins, and in rapid mode fades its materials
 * as the sweep or turn goes on. A touch calls Stop, which unsubscribes, hands the body to physics,
 * scores the placement against a precomputed perfect position or rotation, and raises onBlockStop.
 * A tilt or drop during play raises onBlockFall, which stops the block without scoring.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System;

public class Block : MonoBehaviour
{

    //************************************************************

    public enum MovementType
    {
        MOVE, ROTATE
    }

    //************************************************************

    public MovementType movementType;
    /// <summary>
    /// Read by ReportRapidStop and by the camera; nothing in this class assigns it.
    /// </summary>
    public static Block currentBlock;

    [HideInInspector]
    public BlockProperties properties;

    /// <summary>
    /// perfectPositionOrEuler holds a world position for MOVE blocks and Euler angles for ROTATE
    /// blocks; totalRotation sums every rotation step applied so far.
    /// </summary>
    private Vector3 currentTargetPosition, perfectPositionOrEuler, totalRotation;
    /// <summary>
    /// Shared by all blocks, and every Awake adds 0.02, so each new block moves faster than the one
    /// before.
    /// </summary>
    public static float speed;

    [HideInInspector]
    private bool moving;

    [HideInInspector]
    public int id;

    [HideInInspector]
    public int index;

    [HideInInspector]
    public Rigidbody rig;

    [HideInInspector]
    private Renderer[] renderers;

    public bool isCombined;
    Color color;
    /// <summary>
    /// Set on the first contact with the ground or with a block that has already landed, so the
    /// landing sound plays once per block.
    /// </summary>
    bool groundPlayed = false;
    /// <summary>
    /// Cleared by the fall handler so that Stop skips scoring when the stop came from a fall.
    /// </summary>
    bool shouldCount = true;
    public bool randomStartRotation;
    /// <summary>
    /// Full sweep length, used as the denominator of the rapid-mode fade.
    /// </summary>
    float moveDistance;
    UnityAction onFall;

    //************************************************************

    private void Awake()
    {
        // Kept so that Stop can unsubscribe it together with the touch handler.
        EventsManager.Instance.onBlockFall += onFall = () => {
            shouldCount = false;
            Stop();
        };
        GameController.Instance.blockCount++;
        // index is 1-based: the first block spawned gets 1.
        index = GameController.Instance.blockCount;
        TouchController.Instance.onTouch += Stop;
        // Cycles through the allowed properties; with 3 entries, index 1, 2, 3, 4 gives id 0, 1,
        // 2, 0.
        id = (index - 1) % ModeController.Instance.allowedBlockProperties.Length;
        properties = ModeController.Instance.GetCurrentBlockProperties(id);
        if (ModeController.Instance.mode == ModeController.GameMode.LADDER) {
            // Ladder blocks start 7 units out in a random horizontal direction and end at the
            // mirrored point; dir (0.6, 0.8) becomes start (4.2, y, 5.6) and target (-4.2, y,
            // -5.6).
            Vector2 dir = UnityEngine.Random.insideUnitCircle.normalized;
            dir *= 7;
            properties.startPosition = new Vector3(dir.x, properties.startPosition.y, dir.y);
            properties.targetPosition = properties.startPosition.VectorMultiply(new Vector3(-1,1,-1));
        }

        rig = GetComponent<Rigidbody>();
        renderers = GetComponentsInChildren<Renderer>();
        rig.constraints = ModeController.Instance.modeSettings.blockConstrains;
        speed += 0.02f;
        moving = true;

        
    }

    private void Start()
    {
        // Tower blocks are 0.01 smaller while moving; Stop restores the full scale.
        transform.localScale = ModeController.Instance.mode == ModeController.GameMode.TOWER
            ? (properties.scale - new Vector3(0.01f, 0.01f, 0.01f))
            : properties.scale;
        SetRandomColor();
        if (randomStartRotation) {
            transform.rotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);
        }
        currentTargetPosition = properties.targetPosition;
        transform.position = properties.startPosition;
        // Reads transform.position.y, so it must run after the start position is set.
        CalculateAndSetPerfectValue();
        moveDistance = Vector3.Distance(properties.startPosition, properties.targetPosition);
    }

    void SetRandomColor() {
        // In rapid mode every block after the first gets the transparent material so it can fade.
        if (GameController.Instance.isRapidMode && index > 1) {
            foreach(var rend in renderers) {
                rend.material = GameController.Instance.blockTransparent;
            }
        }
        color = ColorManager.Instance.colors.RandomElement();
        // Combined blocks have several child renderers, and each one is tinted.
        if (!isCombined)
            GetComponent<Renderer>().material.color = color;
        else
            foreach (Renderer rend in GetComponentsInChildren<Renderer>())
                rend.material.color = color;
    }

    //************************************************************

    private void FixedUpdate()
    {

        if (moving)
        {
            // With a rigidbody the step is ten times speed per second; without one it is speed
            // alone.
            if (rig) rig.MovePosition(Vector3.MoveTowards(transform.position, currentTargetPosition, speed * 10 * Time.fixedDeltaTime));
            else transform.position = Vector3.MoveTowards(transform.position, currentTargetPosition, speed * Time.fixedDeltaTime);
            // Exact equality works because MoveTowards lands on the target once it is within one
            // step.
            if (transform.position == currentTargetPosition)
            {
                // Swaps the goal between the two endpoints, so the block ping-pongs.
                currentTargetPosition = currentTargetPosition == properties.targetPosition ? properties.startPosition : properties.targetPosition;
                if (movementType == MovementType.MOVE) {
                    ReportRapidStop();
                }
            }

            if (rig)
            {
                // The per-step rotation grows with the shared speed and is summed in totalRotation
                // for the fade and the full-turn check.
                Vector3 force = properties.rotation * speed * Time.fixedDeltaTime;
                rig.MoveRotation(Quaternion.Euler(rig.rotation.eulerAngles + force));
                totalRotation += force;
                if (GameController.Instance.isRapidMode) {
                    foreach(var rend in renderers) {
                        if (movementType == MovementType.ROTATE) {
                            // Fade factor is turns so far: at 180 degrees of y rotation it is 0.5,
                            // and Color.Lerp clamps it at 1 past a full turn.
                            rend.material.color = Color.Lerp(rend.material.color.ToSolid(), rend.material.color.ToClear(), totalRotation.y / 360);
                        }
                        else if (movementType == MovementType.MOVE) {
                            float distance = Vector3.Distance(transform.position, currentTargetPosition);
                            // Fade factor is the remaining distance over the sweep; with a 10-unit
                            // sweep and 2.5 units left it is 0.25.
                            rend.material.color = Color.Lerp(rend.material.color.ToClear(), rend.material.color.ToSolid(), distance / moveDistance);
                        }
                    }
                }
            }
            // A ROTATE block that spins more than a full turn without a touch ends the same way as
            // a finished sweep.
            if (Mathf.Abs(totalRotation.y) > 360 && movementType == MovementType.ROTATE) {
                ReportRapidStop();
            }
        }

        // A tilt past 20 degrees or a drop below ground is a fall, only while playing.
        if (GameController.Instance.phase == GameController.GamePhase.PLAYING && 
        ((transform.eulerAngles.z > 20 && transform.eulerAngles.z < 340) || (transform.eulerAngles.x < 340 && transform.eulerAngles.x > 20) || transform.position.y < -1))
        {
            // Raised on every physics step while the condition holds.
            EventsManager.Instance.onBlockFall.SafeInvoke();
        }
    }

    void ReportRapidStop() {
        // Checks the index of currentBlock, not of this block, so the first block in play never
        // triggers it.
        if (GameController.Instance.phase == GameController.GamePhase.PLAYING && GameController.Instance.isRapidMode && currentBlock.index > 1) {
            Destroy(gameObject);
            EventsManager.Instance.onBlockFall.SafeInvoke();
        }
    }

    //************************************************************

    public void Stop()
    {
        // The guard makes Stop run once; a later touch or fall on a stopped block does nothing.
        if (moving)
        {
            foreach(Renderer rend in renderers) {
                Color color = rend.material.color;
                // Swaps back to the opaque block material but keeps the current color, made solid.
                rend.material = GameController.Instance.block;
                rend.material.color = color.ToSolid();
            }
            transform.localScale = properties.scale;
            EventsManager.Instance.onBlockFall -= onFall;
            TouchController.Instance.onTouch -= Stop;
            moving = false;
            rig.Sleep();
            // From here the block falls under physics instead of being moved by FixedUpdate.
            rig.isKinematic = false;
            EnableColliders();

            if (shouldCount) {
                CalculateAndShowHitScore();
            }
            // Raised even when the stop came from a fall and no score was given.
            EventsManager.Instance.onBlockStop.SafeInvoke(this);
            
        }
    }

    //************************************************************

    private void EnableColliders()
    {
        if (!isCombined) {
            GetComponent<Collider>().enabled = true;
        }
        else {
            foreach (Collider c in GetComponentsInChildren<Collider>()) {
                c.enabled = true;
            }
        }
    }

    //************************************************************

    IEnumerator WaitForStop()
    {
        yield return new WaitUntil(() => rig.velocity == Vector3.zero);
        GetComponent<Collider>().enabled = true;
    }

    //************************************************************

    IEnumerator Flash()
    {
        var mat = GetComponent<Renderer>().material;
        mat.SetColor("_MKGlowColor", mat.color);
        // Glow rises from 0.1 to 1.5 over 15 frames, then falls back to 0 over 15 more.
        for (int i = 1; i <= 15; i++) {
            mat.SetFloat("_MKGlowPower", i / 10f);
            yield return new WaitForEndOfFrame();
        }
        for (int i = 14; i >= 0; i--) {
            mat.SetFloat("_MKGlowPower", i / 10f);
            yield return new WaitForEndOfFrame();
        }
    }

    //************************************************************

    IEnumerator FlashWhite()
    {
        var rends = GetComponentsInChildren<Renderer>();
        foreach (var rend in rends) {
            rend.material.color = color;
        }
        // Colors step 0.1 per frame toward white and then back, using the first renderer to tell
        // when each leg is done; from black, one leg takes about 18 frames.
        while (rends[0].material.color != Color.white) {
            foreach (var rend in rends) {
                rend.material.color = Vector4.MoveTowards(rend.material.color, Color.white, 0.1f);
            }
            yield return new WaitForEndOfFrame();
        }
        while (rends[0].material.color != color) {
            foreach (var rend in rends) {
                rend.material.color = Vector4.MoveTowards(rend.material.color, color, 0.1f);
            }
            yield return new WaitForEndOfFrame();
        }
    }

    void CalculateAndShowHitScore() {
        if (IsPerfect()) {
            // The combo is read before it is incremented, so the first perfect plays element 0,
            // and long combos stay on the last sound.
            SoundManager.PlaySound(SoundManager.Instance.perfectBlocks[Mathf.Clamp(GameController.Instance.perfectCombo, 0, SoundManager.Instance.perfectBlocks.Length - 1)]);
            GameController.Instance.perfectCombo++;
            StopAllCoroutines();
            StartCoroutine(FlashWhite());
            string bonusText;
            int bonus;
            // Checked after the increment, so the tenth perfect in a row is the first AMAZING;
            // rapid mode doubles every bonus.
            if (GameController.Instance.perfectCombo >= 10) {
                bonus = GameController.Instance.isRapidMode ? 8 : 4;
                bonusText = "AMAZING!\n+" + bonus + " ";
            }
            else {
                bonus = GameController.Instance.isRapidMode ? 4 : 2;
                bonusText = "PERFECT!\n+" + bonus + " ";
            }
            GameController.Instance.score += bonus;
            // A perfect placement is snapped to the exact perfect position or angle.
            SnapToPerfectValue();
            StartCoroutine(GameActions.Instance.PopBonus(bonusText));
            GameController.Instance.totalPerfects++;
        }
        else {
            // In Rail mode only an id 0 block that misses beyond the tolerance breaks the combo;
            // ids 1 and 2 can never be perfect and leave it untouched.
            if (ModeController.Instance.mode != ModeController.GameMode.RAIL)
                GameController.Instance.perfectCombo = 0;
            if (ModeController.Instance.mode == ModeController.GameMode.RAIL && id == 0 
            && Vector3.Distance(transform.position, perfectPositionOrEuler) > properties.perfectTolerance) {
                GameController.Instance.perfectCombo = 0;
            }
            SoundManager.PlaySound(SoundManager.Instance.normalBlocks.RandomElement());
            // A normal placement scores 1, or 2 in rapid mode.
            int score = GameController.Instance.isRapidMode ? 2 : 1;
            GameController.Instance.score += score;
            StartCoroutine(GameActions.Instance.PopBonus("+" + score));
        }
    }


    void SnapToPerfectValue() {
        if (movementType == MovementType.MOVE) {
            transform.position = perfectPositionOrEuler;
        }
        else if (movementType == MovementType.ROTATE) {
            transform.rotation = Quaternion.Euler(perfectPositionOrEuler);
        }
    }

    bool IsPerfect() {
        if (movementType == MovementType.MOVE) {
            var distance = Vector3.Distance(transform.position, perfectPositionOrEuler);
            // Rail blocks with id 1 or 2 are never perfect, whatever their distance.
            if ((distance <= properties.perfectTolerance) && !(ModeController.Instance.mode == ModeController.GameMode.RAIL && (id == 1 || id == 2)))
                return true;
            return false;
        }
        else if (movementType == MovementType.ROTATE && index > 1) {
            // The tolerance is compared in degrees here, and a block turned 180 degrees from the
            // previous one also counts.
            if ((Quaternion.Angle(transform.rotation, Quaternion.Euler(perfectPositionOrEuler)) <= properties.perfectTolerance)
            || (Quaternion.Angle(transform.rotation, Quaternion.Euler(perfectPositionOrEuler + new Vector3(0, 180, 0))) <= properties.perfectTolerance))
                return true;
            return false;
        }
        else
            return false;
    }

    void CalculateAndSetPerfectValue() {
        if (movementType == MovementType.MOVE) {
            if (ModeController.Instance.mode == ModeController.GameMode.CROSS || ModeController.Instance.mode == ModeController.GameMode.TOWER) {
                // The midpoint of the sweep; start (-5, y, 0) and target (5, y, 0) give (0, y, 0).
                perfectPositionOrEuler = Vector3.Lerp(properties.startPosition, properties.targetPosition, 0.5f);
            }
            else if (ModeController.Instance.mode == ModeController.GameMode.RAIL) {
                if (id == 1 || id == 2) {
                    // 63 percent of the way from start to target.
                    perfectPositionOrEuler = Vector3.Lerp(properties.startPosition, properties.targetPosition, 0.63f);
                }
                else if (id == 0) {
                    // Takes the second and third entries from the end of GameController.blocks and
                    // aims for their midpoint, at this block's own height.
                    GameObject secondBlock = GameController.Instance.blocks[GameController.Instance.blocks.Count - 3];
                    GameObject prevBlock = GameController.Instance.blocks[GameController.Instance.blocks.Count - 2];
                    perfectPositionOrEuler = Vector3.Lerp(secondBlock.transform.position, prevBlock.transform.position, 0.5f);
                    perfectPositionOrEuler.y = transform.position.y;
                }
            }
            else if (ModeController.Instance.mode == ModeController.GameMode.LADDER) {
                GameObject prevBlock = GameController.Instance.blocks[GameController.Instance.blocks.Count - 2];
                // Directly above the previous block, at this block's height.
                perfectPositionOrEuler = prevBlock.transform.position.ModY(transform.position.y);
            }
        }
        else if (movementType == MovementType.ROTATE && index > 1) {
            GameObject prevBlock = GameController.Instance.blocks[GameController.Instance.blocks.Count - 2];
            // A ROTATE block is perfect when it matches the previous block's orientation.
            perfectPositionOrEuler = prevBlock.transform.eulerAngles;
        }
    }

    void OnCollisionEnter(Collision coll) {
        if (!groundPlayed) {
            // A block on the ground or on an already landed block counts as landed, so the sound
            // passes up the stack once per block.
            if (coll.collider.name == "ground" || (coll.collider.GetComponent<Block>() != null && coll.collider.GetComponent<Block>().groundPlayed)) {
                groundPlayed = true;
                SoundManager.PlaySound(SoundManager.Instance.normalBlocks.RandomElement());
            }
        }
    }
}
