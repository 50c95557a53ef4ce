using System;
using System.Collections.Generic;

namespace Tridion.Web.UI.Core.Controls
{
	/// <summary>
	/// Declares the configured resource group (scripts and styles) that a control or page needs.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class ControlResourcesAttribute : Attribute
	{
		public ControlResourcesAttribute(string resourceGroupName)
		{
			ResourceGroupName = resourceGroupName;
		}

		public string ResourceGroupName { get; private set; }
	}

	/// <summary>
	/// Declares the controls whose resources a control needs as well.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public class ControlResourcesDependencyAttribute : Attribute
	{
		public ControlResourcesDependencyAttribute(params Type[] dependencies)
		{
			Dependencies = new List<Type>(dependencies);
		}

		public List<Type> Dependencies { get; private set; }
	}
}
