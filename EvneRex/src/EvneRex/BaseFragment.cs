/*
 * Gives fragments a two-step start. On a fresh start, OnCreate passes the object array read from
 * Arguments (or null) to the protected OnCreate overload. On a restore, it first hands OnRestore
 * the array that Save wrote into the state bundle, then calls the overload with the bundle and
 * null arguments.
 */
using Android.OS;
using Android.Views;
using AndroidX.Fragment.App;
using System.Reflection;

namespace EvneRex
{
	internal abstract class BaseFragment : Fragment
	{
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			if (savedInstanceState == null)
				this.OnCreate(null, Utils.TryGetArguments(Arguments, out var args) ? args : null);
			else
			{
				if (Utils.TryGetArguments(savedInstanceState, out var restoreargs))
					this.OnRestore(restoreargs);
				this.OnCreate(savedInstanceState, null);
			}
		}

		protected virtual void OnCreate(Bundle savedInstanceState, object[] args)
		{
		}

		protected virtual void OnRestore(object[] args)
		{
		}

		protected void Save(Bundle outState, params object[] args)
		{
			Utils.SetArguments(outState, args);
		}

		private void Click(View view, MethodInfo m)
		{
			view.Click += (s, e) =>
			{
				m.Invoke(this, new object[] { s, e });
			};
		}
	}
}
