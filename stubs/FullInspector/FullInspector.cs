// Stand-in for Full Inspector: the inspector attributes and base classes the game's scripts use.
using System;

namespace FullInspector
{
	public enum CommentType { None, Info, Warning, Error }

	public class ShowInInspectorAttribute : Attribute { }
	public class NotSerializedAttribute : Attribute { }
	public class InspectorHidePrimaryAttribute : Attribute { }
	public class InspectorCollapsedFoldoutAttribute : Attribute { }
	public class InspectorDisabledAttribute : Attribute { }
	public class InspectorDividerAttribute : Attribute { }
	public class InspectorIndentAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
	public class InspectorCategoryAttribute : Attribute
	{
		public readonly string Category;
		public InspectorCategoryAttribute(string category) { Category = category; }
	}

	public class InspectorCommentAttribute : Attribute
	{
		public readonly CommentType Type;
		public readonly string Comment;
		public InspectorCommentAttribute(string comment) : this(CommentType.None, comment) { }
		public InspectorCommentAttribute(CommentType type, string comment) { Type = type; Comment = comment; }
	}

	public class InspectorHeaderAttribute : Attribute
	{
		public readonly string Header;
		public InspectorHeaderAttribute(string header) { Header = header; }
	}

	public class InspectorNameAttribute : Attribute
	{
		public readonly string DisplayName;
		public InspectorNameAttribute(string displayName) { DisplayName = displayName; }
	}

	public class InspectorTooltipAttribute : Attribute
	{
		public readonly string Tooltip;
		public InspectorTooltipAttribute(string tooltip) { Tooltip = tooltip; }
	}

	public class InspectorShowIfAttribute : Attribute
	{
		public readonly string MemberName;
		public InspectorShowIfAttribute(string memberName) { MemberName = memberName; }
	}

	public class InspectorHideIfAttribute : Attribute
	{
		public readonly string MemberName;
		public InspectorHideIfAttribute(string memberName) { MemberName = memberName; }
	}

	public class InspectorMarginAttribute : Attribute
	{
		public readonly int Margin;
		public InspectorMarginAttribute(int margin) { Margin = margin; }
	}

	public class InspectorOrderAttribute : Attribute
	{
		public readonly double Order;
		public InspectorOrderAttribute(double order) { Order = order; }
	}

	public class InspectorRangeAttribute : Attribute
	{
		public readonly float Min, Max, Step;
		public InspectorRangeAttribute(float min, float max) : this(min, max, float.NaN) { }
		public InspectorRangeAttribute(float min, float max, float step) { Min = min; Max = max; Step = step; }
	}

	public class BaseBehavior : UnityEngine.MonoBehaviour
	{
		/// <summary>
		/// Awake is empty in this stub, so no serialized state is restored when the object wakes;
		/// Full Inspector's BaseBehavior restores its serialized state in Awake.
		/// </summary>
		protected virtual void Awake() { }
	}

	public class BaseScriptableObject<TSerializer> : UnityEngine.ScriptableObject { }

	/// <summary>
	/// This stub class is empty and serializes nothing, while Full Inspector's serializer of this
	/// name reads and writes the inspected members through Full Serializer.
	/// </summary>
	public class FullSerializerSerializer { }
}
