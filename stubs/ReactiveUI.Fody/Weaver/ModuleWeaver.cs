// Stand-in for the ReactiveUI.Fody weaver: each [Reactive] auto-property setter becomes this.RaiseAndSetIfChanged(ref field, value, "Name").
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

public class ModuleWeaver : BaseModuleWeaver
{
    const string ReactiveAttribute = "ReactiveUI.Fody.Helpers.ReactiveAttribute";

    public override IEnumerable<string> GetAssembliesForScanning() => new[] { "ReactiveUI" };

    /// <summary>
    /// Only [Reactive] properties are woven here; ReactiveUI.Fody also weaves
    /// [ObservableAsProperty] properties, which this stub leaves as they are.
    /// </summary>
    public override void Execute()
    {
        MethodReference? raise = null;
        foreach (var type in ModuleDefinition.GetTypes())
        foreach (var prop in type.Properties.Where(p => p.CustomAttributes.Any(a => a.AttributeType.FullName == ReactiveAttribute)))
        {
            var field = type.Fields.FirstOrDefault(f => f.Name == $"<{prop.Name}>k__BackingField");
            var setter = prop.SetMethod;
            if (setter == null || setter.IsStatic || field == null
                || !setter.CustomAttributes.Any(a => a.AttributeType.FullName == "System.Runtime.CompilerServices.CompilerGeneratedAttribute"))
            {
                WriteWarning($"[Reactive] {type.FullName}.{prop.Name} is not an instance auto-property with a setter: left as it is.");
                continue;
            }
            if (!IsReactiveObject(type))
            {
                WriteWarning($"[Reactive] {type.FullName}.{prop.Name}: {type.FullName} does not implement ReactiveUI.IReactiveObject: left as it is.");
                continue;
            }
            raise ??= ModuleDefinition.ImportReference(FindTypeDefinition("ReactiveUI.IReactiveObjectExtensions")
                .Methods.Single(m => m.Name == "RaiseAndSetIfChanged" && m.Parameters.Count == 4));

            // Inside a generic class the field and the TObj argument are those of Type<T1..Tn>.
            TypeReference self = type.HasGenericParameters ? type.MakeGenericInstanceType(type.GenericParameters.ToArray()) : type;
            var call = new GenericInstanceMethod(raise);
            call.GenericArguments.Add(self);
            call.GenericArguments.Add(field.FieldType);

            var body = setter.Body;
            body.Instructions.Clear();
            body.Variables.Clear();
            body.ExceptionHandlers.Clear();
            setter.DebugInformation.SequencePoints.Clear();
            var il = body.GetILProcessor();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldflda, new FieldReference(field.Name, field.FieldType, self));
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Ldstr, prop.Name);
            il.Emit(OpCodes.Call, call);
            il.Emit(OpCodes.Pop);
            il.Emit(OpCodes.Ret);
        }
    }

    static bool IsReactiveObject(TypeDefinition? type)
    {
        for (; type != null; type = type.BaseType?.Resolve())
            if (type.Interfaces.Any(i => i.InterfaceType.FullName == "ReactiveUI.IReactiveObject" || IsReactiveObject(i.InterfaceType.Resolve())))
                return true;
        return false;
    }
}
