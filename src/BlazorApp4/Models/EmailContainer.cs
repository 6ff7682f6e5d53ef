/*
 * Wraps a list of Email items under data, and holds a success flag with content.
 */
using System.Collections.Generic;

namespace BlazorApp4.Models;
 
public class EmailContainer
{
    public List<Email> data { get; set; }
}

public class EmailAIResponse
{
    /// <summary>
    /// Stays false until set explicitly.
    /// </summary>
    public bool Success { get; set; } = false;
    public string Content { get; set; }
}
