/// <summary>
/// Fills static delegate fields at run time. The static constructor caches the handle of the
/// assembly's first module. dau(n) then resolves a type token offset by n in that module, and for
/// each static non-public field of that type it does three things: decodes the field name from
/// Base64 into a method token, resolves that method, and stores a delegate to it in the field.
/// Static methods are bound directly. Instance methods get a generated wrapper that takes the
/// target as a leading object argument. A trailing % on a field name selects callvirt over call,
/// and a failure to resolve or bind skips only that field.
/// </summary>
public class bu {
   static readonly System.ModuleHandle __mh;
   public static string TypeName = "{FE3C441D-DF9D-407b-917D-0B4471A8296C}";
   static bu () {
      // Index 0 is the manifest module, and every token resolved below is looked up in this module
      // only.
      __mh = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].ModuleHandle;
   }
   [System.Reflection.Obfuscation]
   public static void dau (int proxyDelegateTypeToken) {
      System.Type dType;
      // The sum is passed as a type metadata token. If it does not resolve, dau returns without
      // touching any field.
      try { dType = System.Type.GetTypeFromHandle(__mh.ResolveTypeHandle(33554433 + proxyDelegateTypeToken)); } catch { return; }

      System.Reflection.FieldInfo[] fields = dType.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.GetField);
      foreach (System.Reflection.FieldInfo field in fields) {
         System.Reflection.MethodInfo mInfo;
         System.Delegate dynMethod;

         string tokenName = field.Name;
         bool virt = false;
         // The % marker is stripped before decoding, so it never reaches the Base64 parser. Its
         // presence only switches the emitted call opcode.
         if (tokenName.EndsWith("%")) {
            virt = true;
            tokenName = tokenName.TrimEnd(new char[]{ '%' });
         }
         // The first four decoded bytes are read as a uint in machine byte order. This line is
         // outside every try block, so a name that is not valid Base64, or that decodes to fewer
         // than four bytes, throws out of dau.
         uint specialKey = System.BitConverter.ToUInt32(System.Convert.FromBase64String(tokenName), 0);
         try {
            // The key is cast to int and added to the constant in unchecked arithmetic, so large
            // keys wrap. For example, a key of 5 gives 167772166. A token that does not resolve
            // skips only this field.
            mInfo = (System.Reflection.MethodInfo)System.Reflection.MethodBase.GetMethodFromHandle(__mh.ResolveMethodHandle((int)specialKey + 167772161));
         } catch { continue; }

         if (mInfo.IsStatic) {
            try {
               // A static method binds straight to the field's own delegate type. A signature
               // mismatch makes CreateDelegate throw, and the field is skipped.
               dynMethod = System.Delegate.CreateDelegate(field.FieldType, mInfo);
            } catch (System.Exception) { continue; }
         } else {
            System.Reflection.ParameterInfo[] pInfos = mInfo.GetParameters();
            // One extra slot holds the instance. For example, an instance method with two
            // parameters gives pTypes of {object, p1, p2}, so pLen is 3.
            int pLen = pInfos.Length + 1;
            System.Type[] pTypes = new System.Type[pLen];
            pTypes[0] = typeof (object);
            for (int i = 1; i < pLen; i++) {
               pTypes[i] = pInfos[i - 1].ParameterType;
            }
            // The wrapper is owned by dType, and skipVisibility is true so that its IL may call
            // non-public methods.
            System.Reflection.Emit.DynamicMethod dynamicMethod = new System.Reflection.Emit.DynamicMethod(string.Empty, mInfo.ReturnType, pTypes, dType, true);
            System.Reflection.Emit.ILGenerator iLGenerator = dynamicMethod.GetILGenerator();
            // Each argument is loaded in order. With pLen 3, this emits Ldarg_0, Ldarg_1 and
            // Ldarg_2. Indexes 4 and up use Ldarg_S with a byte index, so pLen 6 adds Ldarg_S 4
            // and Ldarg_S 5.
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
            if (pLen > 1)
               iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_1);
            if (pLen > 2)
               iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_2);
            if (pLen > 3)
               iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_3);
            if (pLen > 4) {
               for (int i = 4; i < pLen; i++) {
                  iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ldarg_S, (byte)i);
               }
            }
            // Callvirt dispatches virtually on the object in argument 0. Call invokes exactly the
            // resolved method.
            iLGenerator.Emit(virt ? System.Reflection.Emit.OpCodes.Callvirt : System.Reflection.Emit.OpCodes.Call, mInfo);
            iLGenerator.Emit(System.Reflection.Emit.OpCodes.Ret);
            try {
               // Unlike the static branch, the wrapper's delegate type is dType itself, not
               // field.FieldType, so the resolved type must be a delegate type with a matching
               // signature.
               dynMethod = dynamicMethod.CreateDelegate(dType);
            } catch (System.Exception) { continue; }
         }
         // A delegate that cannot be stored is dropped silently, leaving the field at its previous
         // value.
         try { field.SetValue(null, dynMethod); } catch { }
      }
   }
}
