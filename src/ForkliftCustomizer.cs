/*
 * Applies two persistent upgrades to the player forklift. Start reads both flags from
 * ObscuredPrefs and applies them, while PowerUpTank and PowerUpJump set a flag, save it and apply
 * it at once. Applying sets red or normal materials and, only when upgraded, pushes a higher
 * forward speed cap into ForkliftCarControl or a jump power into ForkliftJump. Nothing here clears
 * a flag or restores the normal values, so a saved upgrade stays.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
#pragma warning disable 1591

public class ForkliftCustomizer : MonoBehaviour
{
    [Header("Status")]
    [SerializeField]
    private ObscuredBool isPowerUpTank;
    [SerializeField]
    private ObscuredBool isPowerUpJump;
    [Header("Tank Settings")]
    [SerializeField]
    private Material normalTankMat = default;
    [SerializeField]
    private Material redTankMat = default;
    [SerializeField]
    private MeshRenderer tankMeshRenderer = default;
    /// <summary>
    /// Not serialized, so the upgraded cap of 8 is set in code, not in the inspector.
    /// </summary>
    private ObscuredFloat poweredTankMaxSpeed = 8f;
    [Header("Wheel Settings")]
    [SerializeField]
    private Material normalWheelMat = default;
    [SerializeField]
    private Material redWheelMat = default;
    [SerializeField]
    private MeshRenderer[] wheelRenderers = default;
    /// <summary>
    /// Likewise set only in code: the upgraded jump power of 7.
    /// </summary>
    private ObscuredFloat poweredJumpPower = 7.0f;
    private ForkliftCarControl forkliftCarControl;
    private ForkliftJump forkliftJump;

    private void Start()
    {
        forkliftCarControl = GetComponent<ForkliftCarControl>();
        forkliftJump = GetComponent<ForkliftJump>();
        // A missing key reads as false, so a fresh save starts without upgrades.
        isPowerUpTank = CodeStage.AntiCheat.Storage.ObscuredPrefs.GetBool("PowerUpTank", false);
        ApplyTankStatus();
        isPowerUpJump = CodeStage.AntiCheat.Storage.ObscuredPrefs.GetBool("PowerUpJump", false);
        ApplyJumpStatus();
    }

    public void PowerUpTank()
    {
        this.isPowerUpTank = true;
        CodeStage.AntiCheat.Storage.ObscuredPrefs.SetBool("PowerUpTank", true);
        ApplyTankStatus();
    }

    private void ApplyTankStatus()
    {
        tankMeshRenderer.material = isPowerUpTank ? redTankMat : normalTankMat;
        // When not upgraded, the controller keeps its own inspector maxForwardVelocity.
        if (isPowerUpTank)
        {
            forkliftCarControl.SetMaxForwardVelocity(this.poweredTankMaxSpeed);
        }
    }

    public void PowerUpJump()
    {
        this.isPowerUpJump = true;
        CodeStage.AntiCheat.Storage.ObscuredPrefs.SetBool("PowerUpJump", true);
        ApplyJumpStatus();
    }

    private void ApplyJumpStatus()
    {
        // Every listed wheel renderer gets the same material.
        for (int i = 0; i < this.wheelRenderers.Length; i++)
        {
            wheelRenderers[i].material = isPowerUpJump ? redWheelMat : normalWheelMat;
        }
        if (isPowerUpJump)
        {
            forkliftJump.SetJumpPower(this.poweredJumpPower);
        }
    }
}
