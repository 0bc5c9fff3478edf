// Stand-in for DevExpress MVVM's POCO view models (DevExpress.Mvvm.POCO): ViewModelSource makes a
// runtime subclass of a view model that raises PropertyChanged, offers a <Method>Command for each
// [Command] or [AsyncCommand] method and returns the services that its view registered.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Markup;
using DevExpress.Mvvm.DataAnnotations;

namespace DevExpress.Mvvm.POCO
{
    public class ViewModelSource : MarkupExtension
    {
        private const string PropertyChangedField = "propertyChanged";
        private static readonly Dictionary<Type, Type> viewModelTypes = new Dictionary<Type, Type>();
        private static readonly ConditionalWeakTable<object, List<object>> services = new ConditionalWeakTable<object, List<object>>();

        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Create(Type);
        }

        public static T Create<T>() where T : class, new()
        {
            return (T)Create(typeof(T));
        }

        /// <summary>
        /// A new command is made on every read of a &lt;Method&gt;Command property and its
        /// CanExecute is always true, whereas DevExpress POCO keeps one command per view model and
        /// uses a matching Can&lt;Method&gt; method for CanExecute.
        /// </summary>
        public static ICommand GetCommand(object viewModel, string methodName)
        {
            var method = viewModel.GetType().GetMethod(methodName);
            return new DelegateCommand<object>(parameter =>
                method.Invoke(viewModel, method.GetParameters().Length == 0 ? null : new[] { parameter }));
        }

        public static object GetService(object viewModel, Type serviceType)
        {
            return services.GetOrCreateValue(viewModel).LastOrDefault(serviceType.IsInstanceOfType);
        }

        internal static void RegisterService(object viewModel, object service)
        {
            if (viewModel != null)
            {
                services.GetOrCreateValue(viewModel).Add(service);
            }
        }

        internal static void RaisePropertyChanged(object viewModel, string propertyName)
        {
            var handler = viewModel.GetType().GetField(PropertyChangedField, BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(viewModel);
            ((PropertyChangedEventHandler)handler)?.Invoke(viewModel, new PropertyChangedEventArgs(propertyName));
        }

        private static object Create(Type type)
        {
            lock (viewModelTypes)
            {
                if (!viewModelTypes.TryGetValue(type, out Type viewModelType))
                {
                    viewModelTypes[type] = viewModelType = Emit(type);
                }
                return Activator.CreateInstance(viewModelType);
            }
        }

        /// <summary>
        /// No property is overridden to raise PropertyChanged, unlike DevExpress, which does so for
        /// virtual auto-implemented properties; here the event fires only through the
        /// RaisePropertyChanged extension.
        /// </summary>
        private static Type Emit(Type type)
        {
            var name = type.Name + "_POCO";
            var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run)
                .DefineDynamicModule(name)
                .DefineType(type.FullName + "_POCO", TypeAttributes.Public, type, new[] { typeof(INotifyPropertyChanged) });
            builder.DefineDefaultConstructor(MethodAttributes.Public);

            var handler = builder.DefineField(PropertyChangedField, typeof(PropertyChangedEventHandler), FieldAttributes.Private);
            var propertyChanged = builder.DefineEvent(nameof(INotifyPropertyChanged.PropertyChanged), EventAttributes.None, typeof(PropertyChangedEventHandler));
            propertyChanged.SetAddOnMethod(EmitHandlerAccessor(builder, handler, "add_PropertyChanged", nameof(Delegate.Combine)));
            propertyChanged.SetRemoveOnMethod(EmitHandlerAccessor(builder, handler, "remove_PropertyChanged", nameof(Delegate.Remove)));

            // An [AsyncCommand] method gets the same plain command as a [Command] one, and the
            // task it returns is dropped, where DevExpress makes an AsyncCommand that tracks the
            // running task.
            foreach (var method in type.GetMethods().Where(m => m.IsDefined(typeof(CommandAttribute)) || m.IsDefined(typeof(AsyncCommandAttribute))))
            {
                var getter = builder.DefineMethod("get_" + method.Name + "Command", MethodAttributes.Public | MethodAttributes.SpecialName | MethodAttributes.HideBySig, typeof(ICommand), Type.EmptyTypes);
                var il = getter.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldstr, method.Name);
                il.Emit(OpCodes.Call, typeof(ViewModelSource).GetMethod(nameof(GetCommand)));
                il.Emit(OpCodes.Ret);
                builder.DefineProperty(method.Name + "Command", PropertyAttributes.None, typeof(ICommand), null).SetGetMethod(getter);
            }

            foreach (var service in type.GetProperties().Select(p => p.GetMethod).Where(g => g != null && g.IsVirtual && !g.IsFinal && g.ReturnType.IsInterface))
            {
                var getter = builder.DefineMethod(service.Name, MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.SpecialName | MethodAttributes.HideBySig, service.ReturnType, Type.EmptyTypes);
                var il = getter.GetILGenerator();
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldtoken, service.ReturnType);
                il.Emit(OpCodes.Call, typeof(Type).GetMethod(nameof(Type.GetTypeFromHandle)));
                il.Emit(OpCodes.Call, typeof(ViewModelSource).GetMethod(nameof(GetService)));
                il.Emit(OpCodes.Castclass, service.ReturnType);
                il.Emit(OpCodes.Ret);
            }

            return builder.CreateType();
        }

        private static MethodBuilder EmitHandlerAccessor(TypeBuilder builder, FieldInfo handler, string name, string delegateMethod)
        {
            var accessor = builder.DefineMethod(name, MethodAttributes.Public | MethodAttributes.Virtual | MethodAttributes.Final | MethodAttributes.NewSlot | MethodAttributes.SpecialName | MethodAttributes.HideBySig,
                null, new[] { typeof(PropertyChangedEventHandler) });
            var il = accessor.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, handler);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(Delegate).GetMethod(delegateMethod, new[] { typeof(Delegate), typeof(Delegate) }));
            il.Emit(OpCodes.Castclass, typeof(PropertyChangedEventHandler));
            il.Emit(OpCodes.Stfld, handler);
            il.Emit(OpCodes.Ret);
            return accessor;
        }
    }

    public static class POCOViewModelExtensions
    {
        /// <summary>
        /// Raises PropertyChanged on a view model made by ViewModelSource; does nothing on any other
        /// object.
        /// </summary>
        public static void RaisePropertyChanged<T, TProperty>(this T viewModel, Expression<Func<T, TProperty>> propertyExpression)
        {
            ViewModelSource.RaisePropertyChanged(viewModel, ((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }
}
