/*
 * Stores a named value of type T, readable typed or as object, and clones itself by copying fields
 * through reflection. Templates hold one such field as a definition and hand out clones of it, so
 * the copy depth set by DeepCopyByReflect decides what a new field shares with its definition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BraraRo.IV.RuntimeData
{
  public class CustomField<T> : ICustomField
  {
    protected string name;
    protected T value;

    public CustomField(string name = "", T value = default (T))
    {
      this.name = name;
      this.value = value;
    }

    public CustomField()
    {
    }

    public Type Type
    {
      get
      {
        return typeof (T);
      }
    }

    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }

    public T Value
    {
      get
      {
        return this.value;
      }
      set
      {
        this.value = value;
      }
    }

    object ICustomField.Value
    {
      get
      {
        return (object) this.value;
      }
      set
      {
        // Null resets the value to default(T); a value of an unrelated type is ignored without
        // error. Example: on a CustomField<int>, assigning the string "5" leaves the value as it
        // was, while a boxed 5 is stored.
        if (value == null)
        {
          this.value = default (T);
        }
        else
        {
          if (!typeof (T).IsAssignableFrom(value.GetType()))
            return;
          this.value = (T) value;
        }
      }
    }

    public ICustomField Clone()
    {
      return (ICustomField) CustomField<T>.DeepCopyByReflect<CustomField<T>>(this);
    }

    /// <summary>
    /// Strings, value types and ResourceNode subclasses are returned as the same instance; an array
    /// or a list is copied shallowly with its items shared; any other object has all its fields
    /// copied recursively.
    /// </summary>
    private static U DeepCopyByReflect<U>(U obj)
    {
      // A null field value throws at GetType here, so the catch in the caller copies the null
      // across unchanged.
      if ((object) (obj as string) != null || obj.GetType().GetTypeInfo().IsValueType || obj.GetType().IsSubclassOf(typeof (ResourceTree.ResourceNode)))
        return obj;
      if (obj is Array)
        return (U) ((Array) (object) obj).Clone();
      if (typeof (IList).IsAssignableFrom(obj.GetType()))
      {
        // Activator.CreateInstance needs a parameterless constructor on the type. When it throws
        // inside the field loop, the caller's catch shares the original value instead.
        object instance = Activator.CreateInstance(obj.GetType());
        foreach (object obj1 in (IEnumerable) (obj as IList))
          (instance as IList).Add(obj1);
        return (U) instance;
      }
      object instance1 = Activator.CreateInstance(obj.GetType());
      foreach (FieldInfo field in obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
      {
        // A field that cannot be copied shares the original's value instead.
        try
        {
          field.SetValue(instance1, CustomField<T>.DeepCopyByReflect<object>(field.GetValue((object) obj)));
        }
        catch
        {
          try
          {
            field.SetValue(instance1, field.GetValue((object) obj));
          }
          catch
          {
          }
        }
      }
      return (U) instance1;
    }

    /// <summary>
    /// Lets a field be used where a T is expected by yielding its Value.
    /// </summary>
    public static implicit operator T(CustomField<T> field)
    {
      return field.Value;
    }
  }
}
