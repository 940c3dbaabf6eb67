/*
 * Tracks the forklift's fuel, draining it on every physics step and faster with motor output, and
 * lets other code spend or refill it. Every change is clamped to the range 0 to tankCapacity. The
 * level is read from ObscuredPrefs on Start, defaulting to a full tank, and is written back only
 * when Save is called.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using CodeStage.AntiCheat.Storage;

public class ForkliftFuel : MonoBehaviour
{
    [Header("Status")]
    public ObscuredFloat fuelRemain;

    [Header("Settings")]
    [SerializeField] private ObscuredFloat tankCapacity = 50000.0f;
    private ObscuredFloat idlingFuel = 0.01f;
    private ObscuredFloat motorFuelMlp = 0.1f;

    private ForkliftCarControl forkliftCarControl;

    private void Start()
    {
        forkliftCarControl = GetComponent<ForkliftCarControl>();
        Load();
    }

    private void FixedUpdate()
    {
        if (Mathf.Approximately(forkliftCarControl.motor, 0.0f))
        {
            // Idle drain is a fixed amount per step, not scaled by time, so the drain per second
            // depends on the physics rate.
            fuelRemain = Mathf.Clamp(fuelRemain - idlingFuel, 0.0f, tankCapacity);
        }
        else
        {
            // Inside FixedUpdate, deltaTime is the fixed step; a motor of 300 over a 0.02 s step
            // costs 300 × 0.02 × 0.1 = 0.6.
            fuelRemain = Mathf.Clamp(fuelRemain - Mathf.Abs(forkliftCarControl.motor) * Time.deltaTime * motorFuelMlp, 0.0f, tankCapacity);
        }
    }

    public void ConsumeFuel(ObscuredFloat value)
    {
        fuelRemain = Mathf.Clamp(fuelRemain - value, 0.0f, tankCapacity);
    }

    public void RefillFuel(ObscuredFloat speedMlp)
    {
        // Scaled by deltaTime, so when this is called every frame, speedMlp is fuel per second;
        // for example, 1000 adds 1000 each second.
        fuelRemain = Mathf.Clamp(fuelRemain + Time.deltaTime * speedMlp, 0.0f, tankCapacity);
    }

    public void Save()
    {
        ObscuredPrefs.SetFloat("FuelRemain_", fuelRemain);
    }

    private void Load()
    {
        fuelRemain = ObscuredPrefs.GetFloat("FuelRemain_", tankCapacity);
    }
}
