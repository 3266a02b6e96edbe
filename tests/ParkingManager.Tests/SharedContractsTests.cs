using System.ComponentModel.DataAnnotations;
using ParkingManagement.Shared.Constants;
using ParkingManagement.Shared.DTOs;
using ParkingManagement.Shared.Responses;
using ParkingManagement.Shared.Validation;
using ParkingManager.DataModel.Enums;

namespace ParkingManager.Tests;

public class SharedContractsTests
{
    [Fact]
    public void ApiResponse_Ok_And_Fail_Set_Success_Message_And_Errors()
    {
        var ok = ApiResponse.Ok("done");
        Assert.True(ok.Success);
        Assert.Equal("done", ok.Message);
        Assert.Empty(ok.Errors);

        var fail = ApiResponse.Fail("bad");
        Assert.False(fail.Success);
        Assert.Equal(new[] { "bad" }, fail.Errors);
    }

    private sealed class PasswordHolder
    {
        [StrongPassword] public string? Password { get; set; }
    }

    private static List<ValidationResult> Validate(string? password)
    {
        var holder = new PasswordHolder { Password = password };
        var results = new List<ValidationResult>();
        Validator.TryValidateObject(holder, new ValidationContext(holder), results, validateAllProperties: true);
        return results;
    }

    [Fact]
    public void StrongPassword_Accepts_A_Password_Meeting_Every_Rule_And_Leaves_Empty_To_Required()
    {
        Assert.Empty(Validate("Parking2026"));
        Assert.Empty(Validate(null));
        Assert.Empty(Validate(""));
    }

    [Theory]
    [InlineData("Ab1", "8")]
    [InlineData("parking2026", "A-Z")]
    [InlineData("PARKING2026", "a-z")]
    [InlineData("ParkingLot", "0-9")]
    public void StrongPassword_Names_Each_Unmet_Rule(string password, string rule)
    {
        var error = Assert.Single(Validate(password));
        Assert.Contains(rule, error.ErrorMessage);
    }

    [Fact]
    public void StrongPassword_Lists_Every_Unmet_Rule_In_One_Message()
    {
        var error = Assert.Single(Validate("abc")).ErrorMessage!;
        Assert.Contains("8", error);
        Assert.Contains("A-Z", error);
        Assert.Contains("0-9", error);
        Assert.DoesNotContain("a-z", error);
    }

    [Theory]
    [InlineData(DiscountType.None, 0, 100, 100)]
    [InlineData(DiscountType.Percent, 15, 100, 85)]
    [InlineData(DiscountType.Percent, 33.333, 10, 6.67)]
    [InlineData(DiscountType.Fixed, 15, 100, 85)]
    [InlineData(DiscountType.Fixed, 15, 10, 0)]
    [InlineData(DiscountType.Percent, 150, 10, 0)]
    public void ServiceDto_EffectivePrice_Applies_Discount_And_Floors_At_Zero(
        DiscountType type, double value, double price, double expected)
    {
        var dto = new ServiceDto { Price = (decimal)price, DiscountType = type, DiscountValue = (decimal)value };
        Assert.Equal((decimal)expected, dto.EffectivePrice);
    }

    [Fact]
    public void UserRoles_Ranks_Order_Operator_Below_SuperAdmin()
    {
        var ordered = UserRoles.Ranks.OrderBy(r => r.Value).Select(r => r.Key);
        Assert.Equal(new[] { UserRoles.Operator, UserRoles.Manager, UserRoles.TenantAdmin, UserRoles.SuperAdmin }, ordered);
    }
}
