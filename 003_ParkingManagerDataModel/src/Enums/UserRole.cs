/*
 * User roles numbered implicitly from SuperAdmin = 0 through Operator = 5.
 */
namespace ParkingManager.DataModel.Enums
{
    public enum UserRole
    {
        SuperAdmin,
        WebAdmin,
        Admin,
        TenantAdmin,
        Manager,
        Operator
    }
}
