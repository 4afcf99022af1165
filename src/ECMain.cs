/*
 * Runs a function named on the command line from the library at args[0], where args[2] is the
 * function name. It first loads the file as a native module and calls the export of that name.
 * Only if the module loads but has no such export does it fall back to reflection, using args[1]
 * as the type name. Arguments from index 3 onward are forwarded as strings. Every result or error
 * goes through write, so each output line is hex text rather than raw text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace ECDLL
{
    class ECMain
    {



        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr LoadLibrary(string lpFileName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool FreeLibrary(IntPtr hModule);

        static void Main(string[] args)
        {
            CallE(args);
        }

        static void CallE(string[] args)
        {

            // At least three arguments are required; args[1] is used only by the managed fallback
            // in CallCSharp.
            string path = args[0];
            // The same value serves as the native export name and, in the managed fallback, as the
            // method name.
            string func_name = args[2];


            IntPtr h = LoadLibrary(path);
            // A failed load only reports the path; the managed fallback is not tried in this case.
            if (h == IntPtr.Zero)
            {
                write("无法加载 DLL: " + path);
            }
            else
            {
                IntPtr p = GetProcAddress(h, func_name);
                // A zero address means the module loaded but exports no function of that name,
                // which is the case for a managed assembly. The native handle is freed after the
                // fallback finishes.
                if (p == IntPtr.Zero)
                {
                    
                    CallCSharp(args);

   
                    FreeLibrary(h);
                }
                else
                {

                    List<string> call_args= new List<string>();  
                    // For example, "lib.dll T f x y" forwards ["x","y"], while exactly three
                    // arguments forward none.
                    for (int i = 3; i < args.Length; i++)
                    { 
                        call_args.Add(args[i]);
                        
                    }

                    // The argument count picks the delegate signature: with arguments, the
                    // function receives the strings as one array; with none, it is called without
                    // parameters. Either way its int result is written as decimal text.
                    if (call_args.Count > 0)
                    {
         
                        AddDelegate_args add = (AddDelegate_args)Marshal.GetDelegateForFunctionPointer(p, typeof(AddDelegate_args));
                        var result = add(call_args.ToArray());
                        write(result.ToString());
                    }
                    else
                    {
                        AddDelegate add = (AddDelegate)Marshal.GetDelegateForFunctionPointer(p, typeof(AddDelegate));
                        var result = add();
                        write(result.ToString());
                    }


                    FreeLibrary(h);
                }
            }

            
             
        }

        /// <summary>
        /// The type needs a parameterless constructor for Activator.CreateInstance. The method is
        /// looked up by name only and invoked with one string[] argument, so its signature must
        /// accept a single string array.
        /// </summary>
        static void CallCSharp(string[] args)
        {
            string path = args[0];

            string type_name = args[1];
            string method_name = args[2];


            try
            {




                // 加载 DLL
                Assembly dllAssembly = Assembly.LoadFrom(path);


                // 通过反射找到类型
                Type type = dllAssembly.GetType(type_name);  
                // GetType returns null when no type has that namespace-qualified name.
                if (type == null)
                {

                    write("'" + type_name + "' 没有在路径: " + path+" 找到这个类库");
                    return; 
                }

                // 创建类型的实例
                object instance = Activator.CreateInstance(type);

                // 获取要调用的方法
                MethodInfo addNumbersMethod = type.GetMethod(method_name);
                if (addNumbersMethod == null)
                {
                     
                    write("方法 '" + method_name + "'没有在类 '" + type.FullName + "' 里面");
                    return; 
                }



                List<string> call_args = new List<string>();
                for (int i = 3; i < args.Length; i++)
                {
                    call_args.Add(args[i]);

                }


                // The array is wrapped in object[] so it reaches the method as one parameter
                // instead of being spread across several.
                var result= addNumbersMethod.Invoke(instance, new object[] { call_args.ToArray() });

                 // Convert.ToString turns a null result, as from a void method, into an empty
                 // string, which writes an empty line.
                 write(Convert.ToString(result));
            }
            catch (Exception ex)
            {
                // Failures in loading, construction or invocation all surface as the exception
                // message (a throwing constructor or method gives its own, not the reflection wrapper's),
                // encoded like a normal result.
                write(ex is TargetInvocationException ? ex.InnerException.Message : ex.Message);
            }


        }


        /// <summary>
        /// Writes lowercase hex of the message's UTF-8 bytes, two characters per byte; for example
        /// "ok" becomes "6f6b". Non-ASCII messages therefore reach the reader regardless of the
        /// console's encoding.
        /// </summary>
        static void write(string msg ) {
             
            byte[] utf8Bytes = Encoding.UTF8.GetBytes(msg);
            StringBuilder hexString = new StringBuilder(utf8Bytes.Length * 2);
            foreach (byte b in utf8Bytes)
            {
                hexString.AppendFormat("{0:x2}", b);
            }

            // 输出字符串的 UTF-8 字节的 16 进制表示
            Console.WriteLine(hexString.ToString());

        }



        /// <summary>
        /// Both delegates assume the native function returns an int.
        /// </summary>
        delegate int AddDelegate();
        delegate int AddDelegate_args(params string[] args);
    }
}
