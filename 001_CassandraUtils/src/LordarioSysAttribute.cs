/*
 * Class attribute with an optional Name, left null by the parameterless constructor; it may be
 * repeated on a class and is inherited.
 */
using System;

/// <summary>
/// Used to mark system tables.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class LordarioSysAttribute : Attribute
{
    public string Name { get; private set; }

    public LordarioSysAttribute()
: base()
    {

    }

    public LordarioSysAttribute(string Name)
    {
        this.Name = Name;
    }
}
