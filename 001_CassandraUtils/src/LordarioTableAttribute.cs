using System;

/// <summary>
/// The parameterless constructor leaves Name null, so a reader of this attribute has to handle a
/// missing table name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class LordarioTableAttribute : Attribute
{
    /// <summary>
    /// Name of the table in the keyspace
    /// </summary>
    public string Name { get; private set; }

    public LordarioTableAttribute()
: base()
    {

    }

    public LordarioTableAttribute(string Name)
    {
        this.Name = Name;
    }

}
