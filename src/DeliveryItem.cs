/*
 * Tracks a delivery pallet and its barrels during a mission. Start records their starting poses.
 * Each frame, Update counts exitTimeRemain down while isKeepItem is false, and shows the guide
 * arrow once the player is 2.5 units or more from the pallet. DeliveryItemChecker sets isKeepItem
 * from trigger events, and SetKinematicAll turns that checker on only when the bodies are
 * non-kinematic. ResetPosition and SetPositionAndRot teleport the pallet and barrels and zero
 * their velocities. They rely on the arrays that Start fills, so Start must run first.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class DeliveryItem : MonoBehaviour
{
    [Header("Status")]
    public ObscuredFloat exitTimeRemain = 2.0f;
    public ObscuredBool isKeepItem;
    [SerializeField] private float playerDistance = 0.0f;
    /// <summary>
    /// At 2.5 units or more from the pallet the guide arrow is shown; below that it is hidden.
    /// </summary>
    private float distanceThreshold = 2.5f;

    [Header("Settings")]
    [SerializeField] private ObscuredBool notNeedRigidbodySleep = false;
    private ObscuredFloat exitTimeThreshold = 1;
    [SerializeField] private GameObject targetIconCanvas = null;
    [SerializeField] private GameObject guideArrow = null;
    [SerializeField] private Transform paletTf = null;
    [SerializeField] private Transform[] barrelTfs = null;
    [SerializeField] private DeliveryItemChecker deliveryItemChecker = null;
    public Vector3 setClearPosOffset = Vector3.zero;

    private Vector3 paletInitPos = Vector3.zero;
    private Quaternion paletInitRot = Quaternion.identity;
    private Vector3[] barrelInitPos = null;
    /// <summary>
    /// Shown in the inspector, but Start overwrites it with each barrel's position in the pallet's
    /// local space.
    /// </summary>
    [SerializeField] private Vector3[] barrelPosOffset = null;
    private Quaternion[] barrelInitRot = null;

    private MissionControl missionControl;

    private void Start()
    {
        if (guideArrow != null) { guideArrow.SetActive(false); } //기본 리셋
        // The direct parent must carry MissionControl, because Update reads its isPlaying every
        // frame.
        missionControl = transform.parent.GetComponent<MissionControl>();
        paletInitPos = paletTf.position;
        paletInitRot = paletTf.rotation;
        barrelInitPos = new Vector3[barrelTfs.Length];
        barrelPosOffset = new Vector3[barrelTfs.Length];
        barrelInitRot = new Quaternion[barrelTfs.Length];
        for (int i = 0; i < barrelTfs.Length; i++)
        {
            barrelInitPos[i] = barrelTfs[i].position;
            // The offset is taken relative to the pallet's position, rotation and scale, so
            // ResetPosition can map it back with TransformPoint after restoring the pallet.
            barrelPosOffset[i] = paletTf.InverseTransformPoint(barrelTfs[i].position);
            barrelInitRot[i] = barrelTfs[i].rotation;
        }
        ResetExitTimeRemain();
    }

    [ContextMenu("Detect")]
    private void Detect()
    {
        deliveryItemChecker = paletTf.GetComponentInChildren<DeliveryItemChecker>();
    }
    private void Update()
    {
        // SetActive is only called when the icon's state differs from isPlaying.
        if (targetIconCanvas.activeSelf != missionControl.isPlaying)
        {
            targetIconCanvas.SetActive(missionControl.isPlaying);
        }

        // Outside a mission the countdown pauses and the arrow is hidden.
        if (!missionControl.isPlaying)
        {
            SetActiveGuideArrow(false);
            return;
        }

        if (!isKeepItem) //카운트다운
        {
            exitTimeRemain -= Time.deltaTime;
        }

        // The distance is measured to the pallet only, not to the barrels.
        playerDistance = (PlayerManager.Instance.transform.position - paletTf.position).magnitude;
        SetActiveGuideArrow(playerDistance >= distanceThreshold);
    }

    /// <summary>
    /// Stops at the first awake barrel. An empty barrelTfs array gives true, and every barrel needs
    /// a Rigidbody.
    /// </summary>
    public ObscuredBool IsAllSleep()
    {
        if (notNeedRigidbodySleep) { return true; }

        ObscuredBool result = true;
        for (int i = 0; i < barrelTfs.Length; i++)
        {
            if (!barrelTfs[i].GetComponent<Rigidbody>().IsSleeping())
            {
                result = false;

                break;
            }
        }
        return result;
    }

    public void ResetExitTimeRemain()
    {
        exitTimeRemain = exitTimeThreshold;
    }

    public void SetKinematicAll(bool isKinematic)
    {
        Rigidbody[] rigidbodyArray = GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in rigidbodyArray)
        {
            // Bodies whose own Collider is a trigger are skipped. A Rigidbody with no Collider on
            // its object is still changed.
            if (!rb.TryGetComponent<Collider>(out Collider collider) || !collider.isTrigger)
            {
                // Kinematic bodies get ContinuousSpeculative, the continuous mode Unity supports
                // for kinematic bodies.
                rb.collisionDetectionMode = isKinematic ? CollisionDetectionMode.ContinuousSpeculative : CollisionDetectionMode.ContinuousDynamic;
                rb.isKinematic = isKinematic;
            }
        }

        if (deliveryItemChecker != null)
        {
            // Turning the checker off acts at once; turning it on is delayed two frames inside
            // DeliveryItemChecker.
            deliveryItemChecker.SetCheckEnable(!isKinematic);
        }
    }

    [ContextMenu("Reset Start Position")]
    public void ResetPosition()
    {
        ResetExitTimeRemain();
        // Marking the item as kept stops the countdown straight after the teleport.
        isKeepItem = true;
        paletTf.GetComponent<Rigidbody>().velocity = Vector3.zero;
        paletTf.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        paletTf.SetPositionAndRotation(paletInitPos, paletInitRot);
        for (int i = 0; i < barrelTfs.Length; i++)
        {
            barrelTfs[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            barrelTfs[i].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            // Maps the stored local offset back to world space at the pallet's restored pose.
            Vector3 localPos = paletTf.TransformPoint(barrelPosOffset[i]);
            barrelTfs[i].SetPositionAndRotation(localPos, barrelInitRot[i]);
        }
    }

    /// <summary>
    /// The pallet takes tf's rotation and is placed at tf's position plus a world-space offset.
    /// </summary>
    public void SetPositionAndRot(Transform tf, Vector3 offset) //팔렉 쪽 받아서 처리
    {
        isKeepItem = true;
        paletTf.GetComponent<Rigidbody>().velocity = Vector3.zero;
        paletTf.GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
        paletTf.SetPositionAndRotation(tf.position + offset, tf.rotation);
        // When the pallet is itself the first barrel, the barrels are left where they are.
        if (paletTf == barrelTfs[0]) { return; }
        for (int i = 0; i < barrelTfs.Length; i++)
        {
            barrelTfs[i].GetComponent<Rigidbody>().velocity = Vector3.zero;
            barrelTfs[i].GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
            // The offset is added along world axes. RotateAround then swings the barrel about the
            // pallet by the pallet's yaw; for example, yaw 90 turns an offset of (1,0,0) into
            // (0,0,-1).
            Vector3 worldPos = paletTf.position + barrelPosOffset[i];
            barrelTfs[i].SetPositionAndRotation(worldPos, barrelInitRot[i]);
            barrelTfs[i].RotateAround(paletTf.position, Vector3.up, paletTf.eulerAngles.y);
        }
    }

    public void SetActiveGuideArrow(bool isActive)
    {
        // A missing arrow is allowed and simply ignored.
        if (guideArrow == null) { return; }
        if (guideArrow.activeSelf != isActive)
        {
            guideArrow.SetActive(isActive);
        }
    }
}
