// The driving side shared by Vehicle and TankDuelist. No caller uses a member through the
// interface, so it declares none.
public interface IVehicleControl
{
}
