/// <summary>
/// Contract for player control; CarManager calls Accelerate, Steer and Brake every physics step.
/// </summary>
public abstract class AbstractPlayerControler : Controler
{
    public abstract void Accelerate(int topSpeed, int topReverseSpeed, float currentSpeed, float tourge);
    public abstract void Brake(float brakePower, bool isBrake);
    public abstract void Steer(float steerAngle);
}
