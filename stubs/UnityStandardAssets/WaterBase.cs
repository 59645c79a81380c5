/*
 * Stand-in for WaterBase of Unity's Standard Assets, not its code: the water component that
 * Displace and GerstnerDisplace require. The scripts use only the type.
 */
namespace UnityStandardAssets.Water
{
    public class WaterBase : UnityEngine.MonoBehaviour
    {
    }
}
