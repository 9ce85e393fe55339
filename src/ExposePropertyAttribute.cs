using System;

// Marks a property of an ExposableMonobehaviour for the inspector.
[AttributeUsage(AttributeTargets.Property)]
public class ExposePropertyAttribute : Attribute {
}
