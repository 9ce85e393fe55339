using System;

// Marks a property of an ExposableMonobehaviour for the inspector to show.
[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute {
}
