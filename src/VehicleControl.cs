using UnityEngine;

// Keeps the throttle and brake the vehicle drives with.
public class VehicleControl : MonoBehaviour
{
    public float throttle;
    public float brake;

    public void updateVert(float value)
    {
        throttle = value;
    }

    public void updateBrake(float value)
    {
        brake = value;
    }
}
