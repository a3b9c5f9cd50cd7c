using System;
using BraraRo.IV.Common;

namespace BraraRo.IV.RuntimeData
{
    /// <summary>
    /// A named value of one of the supported types, readable untyped.
    /// </summary>
    public interface ICustomField
    {
        Type Type { get; }
        string Name { get; set; }
        object Value { get; set; }
        ICustomField Clone();
    }

    /// <summary>
    /// The definition of one field of a custom data template: description, the define (name and
    /// default value) and the fields made from it.
    /// </summary>
    public interface ICustomFieldTemplate
    {
        string Description { get; set; }
        ICustomField Define { get; }
        ICustomField CreateCustomField();
        void ResetCustomField(ICustomField field);
    }

    /// <summary>
    /// A template field restricted to a list of named option values.
    /// </summary>
    public interface IEnumCustomFieldTemplate : ICustomFieldTemplate
    {
        ICustomField[] GetOptions();
        void SetOptions(ICustomField[] options);
    }

    /// <summary>
    /// Kind of a stored template field, written as int32.
    /// </summary>
    public enum CustomFieldType
    {
        Common,
        Enum
    }

    /// <summary>
    /// Previews one kind of timeline item: applies its end state, plays, pauses and stops it.
    /// </summary>
    public interface IAnimationItemPreview
    {
        void Apply(AnimationItemData item);
        void PreviewAnimation(TimelineData previewer, AnimationItemData item, Action callback);
        void TogglePauseAnimation(AnimationItemData item);
        void StopAnimation(AnimationItemData item);
    }

    /// <summary>
    /// Filters the items of an animation group before a preview, in Priority order.
    /// </summary>
    public interface IAnimationGroupPrepare
    {
        int Priority { get; }
        void Prepare(ObservableList<AnimationItemData> animations);
    }
}
