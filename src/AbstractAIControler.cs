/// <summary>
/// Contract for computer-driven control: steering, throttle and obstacle avoidance, each setting
/// isAIBrake for CarManager's brake lights.
/// </summary>
public abstract class AbstractAIControler : Controler 
{
    public abstract void Steer(float maxSteerAngle, float currentSteerAngle, out bool isAIBrake);
    public abstract void Accelarate(int topSpeed, int topReverseSpeed, float currentSpeed, float tourge);
    public abstract bool ObsticaleAvoidence(out bool isAIBrake);
}
