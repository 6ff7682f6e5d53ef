/*
 * Carries an availability message, whether it must be acknowledged, and the dates it concerns.
 */
using System;

namespace BlazorApp4.Models;

public class AgentAvailability
{
    public string Message { get; set; }
    public bool RequireAcknowledgement { get; set; }
    public DateOnly[] Dates { get; set; }
}
