/*
 * Carries one invoice as an immutable record: issuer and optional customer and service references
 * with display names, price and VAT figures, line items, dates, status and last-edit metadata.
 * IsPaid is derived from Status rather than stored.
 */
using System;
using System.Collections.Generic;
using ParkingManager.DataModel.Enums;

namespace ParkingManagement.Shared.DTOs;

public record InvoiceDto
{
    public Guid Id { get; init; }
    public string InvoiceNumber { get; init; } = string.Empty;
    public InvoiceDirection Direction { get; init; }

    // Issuer
    public Guid TenantId { get; init; }
    public string TenantName { get; init; } = string.Empty;

    // Primilac
    public Guid? CustomerId { get; init; }
    public string CustomerName { get; init; } = string.Empty;

    // Usluga (opciona)
    public Guid? ServiceId { get; init; }
    public string ServiceName { get; init; } = string.Empty;

    // Cene i PDV
    public bool IncludesVat { get; init; }
    public decimal Price { get; init; }
    public decimal VatPercent { get; init; }
    public decimal VatAmount { get; init; }
    public decimal BaseAmount { get; init; }

    /// <summary>
    /// Starts as an empty list rather than null. Record equality compares this list by reference,
    /// so two invoices with equal items still compare unequal unless they share one list instance.
    /// </summary>
    public List<InvoiceItemDto> Items { get; init; } = [];

    // Datumi
    public DateTime IssuedAt { get; init; }
    public DateTime? DueDate { get; init; }

    // Status
    public InvoiceStatus Status { get; init; }
    /// <summary>
    /// Computed on each read from Status and has no setter, so it cannot disagree with Status.
    /// </summary>
    public bool IsPaid => Status == InvoiceStatus.Paid;
    public DateTime? PaidAt { get; init; }
    public string? Notes { get; init; }
    public string? FiscalNumber { get; init; }
    public DateTime CreatedAt { get; init; }
    public DateTime? DeletedAt { get; init; }
    public DateTime? SentAt { get; init; }

    // Metapodaci poslednjeg uređivanja
    public DateTime? LastEditedAt { get; init; }
    public string? LastEditedByName { get; init; }
    public string? LastEditSummary { get; init; }
}
