// Stand-in for AndroidX.Fragment (AndroidX): fragments with their lifecycle, the FragmentManager
// and its transactions (attach a fragment to its container, create its view), FragmentActivity,
// and FragmentPagerAdapter for ViewPager.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        FragmentManager _child;
        internal int State; // 0 detached, 1 created, 2 view created, 3 started, 4 resumed
        internal ViewGroup Container;
        internal string FragmentTag;
        internal int ContainerId;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager ParentFragmentManager { get; internal set; }
        public FragmentManager FragmentManager => ParentFragmentManager;
        public FragmentManager ChildFragmentManager => _child ??= new FragmentManager(this);
        public FragmentActivity Activity => ParentFragmentManager?.HostActivity;
        public Context Context => Activity;
        public Fragment ParentFragment => ParentFragmentManager?.HostFragment;
        public View View { get; private set; }
        public Bundle Arguments { get; set; }
        public string Tag => FragmentTag;
        public int Id => ContainerId;
        public bool IsAdded => State > 0;
        public bool IsResumed => State >= 4;
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.IsShown;
        public bool IsHidden { get; internal set; }
        public bool IsDetached => State == 0;
        public bool IsRemoving { get; internal set; }
        public virtual bool UserVisibleHint { get; set; } = true;
        public bool RetainInstance { get; set; }
        public Resources Resources => (Context ?? Android.App.Application.Context).Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);

        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to a context.");
        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException($"Fragment {this} not attached to an activity.");
        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException($"Fragment {this} did not return a View.");
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params object[] formatArgs) => Resources.GetString(resId, formatArgs);
        public void StartActivity(Intent intent) => RequireContext().StartActivity(intent);
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().StartActivityForResult(intent, requestCode);

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        // Moves the fragment up or down its lifecycle to the target state.
        internal void MoveTo(int target)
        {
            while (State < target)
            {
                switch (State)
                {
                    case 0: OnAttach(Activity); OnCreate(null); break;
                    case 1:
                        View = OnCreateView(LayoutInflater.From(Activity), Container, null);
                        if (View != null)
                        {
                            if (Container != null && View.Parent == null) Container.AddView(View);
                            OnViewCreated(View, null);
                        }
                        OnActivityCreated(null);
                        break;
                    case 2: OnStart(); break;
                    case 3: OnResume(); break;
                }
                State++;
                _child?.DispatchState(State);
            }
            while (State > target)
            {
                _child?.DispatchState(State - 1);
                switch (State)
                {
                    case 4: OnPause(); break;
                    case 3: OnStop(); break;
                    case 2:
                        OnDestroyView();
                        if (View?.Parent is ViewGroup g) g.RemoveView(View);
                        View = null;
                        break;
                    case 1: OnDestroy(); OnDetach(); break;
                }
                State--;
            }
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly List<Fragment> _added = new List<Fragment>();
        readonly List<FragmentTransaction> _pending = new List<FragmentTransaction>();
        readonly Stack<List<Action>> _backStack = new Stack<List<Action>>();
        internal readonly FragmentActivity Activity;
        internal int HostState;

        internal FragmentManager(FragmentActivity activity) { Activity = activity; }
        internal FragmentManager(Fragment fragment) { HostFragment = fragment; }

        internal Fragment HostFragment { get; }
        internal FragmentActivity HostActivity => Activity ?? HostFragment?.Activity;
        int Target => HostFragment != null ? HostFragment.State : HostState;

        public IList<Fragment> Fragments => _added.ToList();
        public int BackStackEntryCount => _backStack.Count;
        public bool IsDestroyed => HostActivity?.IsDestroyed ?? false;
        /// <summary>
        /// State is never saved in this stub, so this is always false, unlike AndroidX, where it
        /// turns true once the host has saved its instance state.
        /// </summary>
        public bool IsStateSaved => false;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => _added.LastOrDefault(f => f.ContainerId == id);
        public Fragment FindFragmentByTag(string tag) => _added.LastOrDefault(f => f.FragmentTag == tag);

        public bool ExecutePendingTransactions()
        {
            var any = _pending.Count > 0;
            while (_pending.Count > 0)
            {
                var t = _pending[0];
                _pending.RemoveAt(0);
                t.Run();
            }
            return any;
        }

        public void PopBackStack() => HostEnvironment.Post(() => PopBackStackImmediate());

        public bool PopBackStackImmediate()
        {
            if (_backStack.Count == 0) return false;
            foreach (var undo in _backStack.Pop().AsEnumerable().Reverse()) undo();
            return true;
        }

        internal void Enqueue(FragmentTransaction t)
        {
            _pending.Add(t);
            HostEnvironment.Post(() => { if (_pending.Remove(t)) t.Run(); });
        }

        internal void PushBack(List<Action> undo) => _backStack.Push(undo);

        ViewGroup ContainerFor(int id)
        {
            if (id == 0) return null;
            var view = HostFragment != null ? HostFragment.View?.FindViewById(id) : Activity?.FindViewById(id);
            return view as ViewGroup ?? throw new Java.Lang.IllegalStateException($"No view found for id 0x{id:x} for fragment");
        }

        internal void Add(Fragment f, int containerId, ViewGroup container, string tag)
        {
            f.ParentFragmentManager = this;
            f.ContainerId = containerId;
            f.FragmentTag = tag;
            f.IsRemoving = false;
            f.Container = container ?? ContainerFor(containerId);
            if (!_added.Contains(f)) _added.Add(f);
            f.MoveTo(Math.Max(1, Target));
        }

        internal void Remove(Fragment f)
        {
            if (!_added.Remove(f)) return;
            f.IsRemoving = true;
            f.MoveTo(0);
        }

        internal void SetHidden(Fragment f, bool hidden)
        {
            f.IsHidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(hidden);
        }

        internal void DispatchState(int state)
        {
            HostState = state;
            foreach (var f in _added.ToList()) f.MoveTo(Math.Max(Math.Min(state, 4), f.State == 0 ? 0 : 1));
        }

        internal void DispatchActivityResult(int requestCode, int resultCode, Intent data)
        {
            foreach (var f in _added.ToList()) f.OnActivityResult(requestCode, resultCode, data);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action<List<Action>>> _ops = new List<Action<List<Action>>>();
        bool _addToBackStack, _committed;

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(Fragment fragment, string tag) => Add(0, fragment, tag);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(undo => { _manager.Add(fragment, containerViewId, null, tag); undo.Add(() => _manager.Remove(fragment)); });
            return this;
        }

        internal FragmentTransaction Add(ViewGroup container, Fragment fragment, string tag)
        {
            _ops.Add(undo => { _manager.Add(fragment, container.Id, container, tag); undo.Add(() => _manager.Remove(fragment)); });
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _ops.Add(undo =>
            {
                foreach (var old in _manager.Fragments.Where(f => f.ContainerId == containerViewId && f != fragment))
                {
                    _manager.Remove(old);
                    undo.Add(() => _manager.Add(old, containerViewId, null, old.FragmentTag));
                }
                if (!fragment.IsAdded) { _manager.Add(fragment, containerViewId, null, tag); undo.Add(() => _manager.Remove(fragment)); }
            });
            return this;
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _ops.Add(undo => { var id = fragment.ContainerId; var tag = fragment.FragmentTag; _manager.Remove(fragment); undo.Add(() => _manager.Add(fragment, id, null, tag)); });
            return this;
        }

        public FragmentTransaction Show(Fragment fragment) { _ops.Add(undo => { _manager.SetHidden(fragment, false); undo.Add(() => _manager.SetHidden(fragment, true)); }); return this; }
        public FragmentTransaction Hide(Fragment fragment) { _ops.Add(undo => { _manager.SetHidden(fragment, true); undo.Add(() => _manager.SetHidden(fragment, false)); }); return this; }
        /// <summary>
        /// AndroidX detach only destroys the fragment's view and keeps it in the manager, so a
        /// later Attach rebuilds the view. Here the fragment is fully removed and goes through
        /// OnDestroy and OnDetach.
        /// </summary>
        public FragmentTransaction Detach(Fragment fragment) => Remove(fragment);
        public FragmentTransaction Attach(Fragment fragment) { _ops.Add(undo => _manager.Add(fragment, fragment.ContainerId, fragment.Container, fragment.FragmentTag)); return this; }
        /// <summary>
        /// The name is ignored, and each back stack entry is just the undo list of its transaction.
        /// </summary>
        public FragmentTransaction AddToBackStack(string name) { _addToBackStack = true; return this; }
        /// <summary>
        /// Animations, transitions and reordering are ignored here. Each of these setters returns
        /// the transaction unchanged.
        /// </summary>
        public FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;

        /// <summary>
        /// This always returns 0, while AndroidX returns the back stack entry's identifier after
        /// AddToBackStack, and a negative number otherwise.
        /// </summary>
        public int Commit() { Check(); _manager.Enqueue(this); return 0; }
        public int CommitAllowingStateLoss() => Commit();
        /// <summary>
        /// AndroidX throws when CommitNow is called on a transaction added to the back stack. This
        /// stub runs it and pushes the undo list anyway.
        /// </summary>
        public void CommitNow() { Check(); Run(); }
        public void CommitNowAllowingStateLoss() => CommitNow();

        void Check()
        {
            if (_committed) throw new Java.Lang.IllegalStateException("commit already called");
            _committed = true;
        }

        internal void Run()
        {
            var undo = new List<Action>();
            foreach (var op in _ops) op(undo);
            if (_addToBackStack) _manager.PushBack(undo);
        }
    }

    public class FragmentActivity : Android.App.Activity
    {
        FragmentManager _fragments;
        public FragmentManager SupportFragmentManager => _fragments ??= new FragmentManager(this);

        protected override void OnCreate(Bundle savedInstanceState) { base.OnCreate(savedInstanceState); SupportFragmentManager.DispatchState(1); }
        protected override void OnStart() { base.OnStart(); SupportFragmentManager.DispatchState(3); }
        protected override void OnResume() { base.OnResume(); SupportFragmentManager.DispatchState(4); }
        protected override void OnPause() { SupportFragmentManager.DispatchState(3); base.OnPause(); }
        protected override void OnStop() { SupportFragmentManager.DispatchState(2); base.OnStop(); }
        protected override void OnDestroy() { SupportFragmentManager.DispatchState(0); base.OnDestroy(); }
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            SupportFragmentManager.DispatchActivityResult(requestCode, (int)resultCode, data);
        }
    }

    public abstract class FragmentPagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0, BehaviorResumeOnlyCurrentFragment = 1;
        readonly FragmentManager _manager;
        FragmentTransaction _current;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint) { }
        /// <summary>
        /// The behavior is ignored. This stub never sets UserVisibleHint and never caps the
        /// non-current pages at started, as AndroidX does for the two behaviors.
        /// </summary>
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { _manager = fm; }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var tag = "android:switcher:" + container.Id + ":" + GetItemId(position);
            var fragment = _manager.FindFragmentByTag(tag);
            if (fragment == null)
            {
                fragment = GetItem(position);
                (_current ??= _manager.BeginTransaction()).Add(container, fragment, tag);
            }
            return fragment;
        }

        /// <summary>
        /// AndroidX FragmentPagerAdapter detaches the fragment here, keeping it findable by tag. In
        /// this stub it is removed, so the next InstantiateItem for that position calls GetItem
        /// again for a new fragment.
        /// </summary>
        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            => (_current ??= _manager.BeginTransaction()).Remove((Fragment)@object);

        public override void FinishUpdate(ViewGroup container)
        {
            var t = _current;
            _current = null;
            t?.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}
