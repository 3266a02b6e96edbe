/*
 * Checks that InvoiceRow gives paid and cancelled invoices each their own status label, and shows
 * unpaid and processing invoices under one shared label.
 */
using ParkingManagement.Shared.DTOs;
using ParkingManager.DataModel.Enums;
using ParkingManager.Windows;

namespace ParkingManager.Tests;

public class DialogsTests
{
    [Fact]
    public void InvoiceListLabelsEachInvoiceStatus()
    {
        static string Label(InvoiceStatus s) => new InvoiceRow(new InvoiceDto { Status = s }).StatusText;
        Assert.Equal(lr.sr.CQ(), Label(InvoiceStatus.Paid));
        Assert.Equal(lr.sr.BY(), Label(InvoiceStatus.Cancelled));
        Assert.Equal(lr.sr.Bx(), Label(InvoiceStatus.Unpaid));
        Assert.Equal(lr.sr.Bx(), Label(InvoiceStatus.Processing));
    }
}
