/*
 * Describes one invoice line as an immutable record: optional service reference, name, quantity,
 * unit price, per-line VAT figures and the line total. InvoiceDto.Items holds these.
 */
using System;

namespace ParkingManagement.Shared.DTOs;

public record InvoiceItemDto
{
    public Guid Id { get; init; }
    public Guid? ServiceId { get; init; }
    public string Name { get; init; } = string.Empty;
    public decimal Quantity { get; init; }
    public decimal UnitPrice { get; init; }
    public bool IncludesVat { get; init; }
    public decimal VatPercent { get; init; }
    public decimal VatAmount { get; init; }
    public decimal BaseAmount { get; init; }
    public decimal LineTotal { get; init; }
}
