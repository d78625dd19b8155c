/*
 * Generates Lua source for protocol messages: each Var describes one field and appends Lua lines
 * to a StringBuilder that initialize the field, read it from a buffer object or write it to one.
 * fromString maps a type name to a Var subclass, wraps it in Array when isArray is set, and
 * otherwise looks the name up in structs to build a nested Object. Object and Array recurse into
 * their member or element Vars and extend path, so the emitted code reaches nested fields. Inside
 * this namespace, String, Object, Array, Byte and Double refer to these classes, not to System
 * types.
 */
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

namespace Protocol
{
    public class Var
    {
        public bool isArray;

        private static Dictionary<string, int> cf;

        public string name = string.Empty;
        public string value = "0";
        public string innerType = "Byte";
        /// <summary>
        /// For example "int" gives Int, "int" with isArray gives an Array over Int, and "Item"
        /// gives an Object only if structs has that key; otherwise an Exception naming the struct
        /// is thrown.
        /// </summary>
        public static Var fromString(Dictionary<string, Struct> structs, string typename, bool isArray = false)
        {
            if (isArray)
            {
                return new Array(structs, typename);
            }
            switch(typename)
            {
                case "bool":
                    return new Bool();
                case "byte":
                    return new Byte();
                case "short":
                    return new Short();
                case "int":
                    return new Int();
                case "long":
                    return new Long();
                case "float":
                    return new Float();
                case "double":
                    return new Double();
                case "string":
                    return new String();
                case "bytes":
                    return new Bytes();
                default:
                    {
                        Struct stru = null;
                        if (!structs.TryGetValue(typename, out stru))
                        {
                            throw new Exception("结构" + typename + "未定义");
                        }
                        return new Object(stru);
                    }
            }
        }

        /// <summary>
        /// 初始化变量应该用什么样的数据
        /// </summary>
        public virtual void getInitString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // Base output is path + name = value, so an Int named hp with path "msg." gives msg.hp
            // = 0.
            sb.AppendLine(prefix + string.Format("{0}{1} = {2}", path, name, value));
        }

        /// <summary>
        /// 如果是要读的话，应该怎么读
        /// </summary>
        public virtual void getReadString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // innerType picks the buffer method, so for that field this gives msg.hp =
            // buffer:ReadInt().
            sb.AppendLine(prefix + string.Format("{0}{1} = buffer:Read{2}()", path, name, innerType));
        }

        /// <summary>
        /// 如果是要写的话，应该怎么写
        /// </summary>
        public virtual void getWriteString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // The same field is written as buffer:WriteInt(msg.hp).
            sb.AppendLine(prefix + string.Format("buffer:Write{0}({1}{2})", innerType, path, name));
        }
    }

    public class Bool : Var
    {
        public Bool()
        {
            innerType = "Byte";
            value = "false";
        }

        public override void getReadString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // Stored as one byte: any nonzero byte reads as true, and true and false are written
            // as 1 and 0.
            sb.AppendLine(prefix + string.Format("{0}{1} = buffer:ReadByte() ~= 0", path, name));
        }

        public override void getWriteString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            sb.AppendLine(prefix + string.Format("buffer:WriteByte({0}{1} and 1 or 0)", path, name));
        }
    }

    public class Byte : Var
    {
        public Byte()
        {
            innerType = "Byte";
            value = "0";
        }
    }

    public class Short : Var
    {
        public Short()
        {
            innerType = "Short";
            value = "0";
        }
    }

    public class Int : Var
    {
        public Int()
        {
            innerType = "Int";
            value = "0";
        }
    }

    public class Long : Var
    {
        public Long()
        {
            innerType = "Long";
            value = "0";
        }
    }

    public class Float : Var
    {
        public Float()
        {
            innerType = "Float";
            value = "0";
        }
    }

    public class Double : Var
    {
        public Double()
        {
            innerType = "Double";
            value = "0";
        }
    }

    public class String : Var
    {
        public String()
        {
            innerType = "String";
            value = string.Empty;
        }

        public override void getInitString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // Wraps value in double quotes, so the default empty value emits an empty Lua string
            // literal.
            sb.AppendLine(prefix + string.Format("{0}{1} = {2}", path, name, "\"" + value + "\""));
        }
    }

    public class Bytes : Var
    {
        public Bytes()
        {
            value = "{}";
        }

        public override void getReadString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            string myPath = path + name;
            // The loop variable is i at the top level and i1, i2 and so on inside nested loops, so
            // nested loops do not reuse a name.
            string iPath = "i" + (forLayer > 0 ? forLayer.ToString() : string.Empty);
            // {{}} is a format escape that produces a literal {} in the Lua code.
            sb.AppendLine(prefix + string.Format("{0} = {{}}", myPath));
            // Reads a length as an Int, then that many single bytes into a 1-based Lua table.
            sb.AppendLine(prefix + string.Format("for {0}=1,buffer:ReadInt() do", iPath));
            sb.AppendLine(prefix + string.Format("\t{0}[{1}] = buffer:ReadByte()", myPath, iPath));
            sb.AppendLine(prefix + string.Format("end"));
        }

        public override void getWriteString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            string myPath = path + name;
            string iPath = "i" + (forLayer > 0 ? forLayer.ToString() : string.Empty);
            // The length prefix is the Lua # length of the table, which the read loop consumes
            // first.
            sb.AppendLine(prefix + string.Format("buffer:WriteInt(#{0})", myPath));
            sb.AppendLine(prefix + string.Format("for {0}=1,#{1} do", iPath, myPath));
            sb.AppendLine(prefix + string.Format("\tbuffer:WriteByte({0}[{1}])", myPath, iPath));
            sb.AppendLine(prefix + string.Format("end"));
        }
    }

    public class Object : Var
    {
        private Struct stru;
        public Object(Struct existStru)
        {
            value = "{}";
            stru = existStru;
        }

        public override void getInitString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // A struct field starts from the struct's constructor, for example protocol.Item() for
            // a struct named Item.
            sb.AppendLine(prefix + string.Format("{0}{1} = protocol.{2}()", path, name, stru.name));
        }
        public override void getReadString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // Reading builds a plain table and fills each member under path + name + "."; forLayer
            // is passed on unchanged because no loop is opened here.
            sb.AppendLine(prefix + string.Format("{0} = {{}}", path + name));
            foreach (var i in stru.vars)
            {
                i.getReadString(prefix, path + name + '.', sb, forLayer);
            }
        }
        public override void getWriteString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            foreach (var i in stru.vars)
            {
                i.getWriteString(prefix, path + name + '.', sb, forLayer);
            }
        }
    }

    public class Array : Var
    {
        Var var;

        /// <summary>
        /// The element Var keeps an empty name, so its path is the indexed expression alone.
        /// </summary>
        public Array(Dictionary<string, Struct> structs,string  typename)
        {
            var = Var.fromString(structs, typename);
            value = "{}";
        }

        public override void getInitString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            // Initialization only creates an empty table; elements appear when the field is read.
            sb.AppendLine(prefix + string.Format("{0}{1} = {{}}", path, name));
        }

        public override void getReadString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            var myPath = path + name;
            string iPath = "i" + (forLayer > 0 ? forLayer.ToString() : string.Empty);
            // For an int array ids at path "msg." and layer 0 this emits msg.ids = {}, for
            // i=1,buffer:ReadInt() do, a tab-indented msg.ids[i] = buffer:ReadInt(), and end.
            sb.AppendLine(prefix + string.Format("{0}{1} = {{}}", path, name));
            sb.AppendLine(prefix + string.Format("for {0}=1,buffer:ReadInt() do", iPath));
            var.getReadString(prefix + "\t", string.Format("{0}[{1}]", myPath, iPath),sb,forLayer+1);
            sb.AppendLine(prefix + "end");
        }

        public override void getWriteString(string prefix, string path, StringBuilder sb, int forLayer = 0)
        {
            string myPath = path + name;
            string iPath = "i" + (forLayer > 0 ? forLayer.ToString() : string.Empty);
            // Writes the element count, then writes each element through the element Var one layer
            // and one indent deeper.
            sb.AppendLine(prefix + string.Format("buffer:WriteInt(#{0})", myPath));
            sb.AppendLine(prefix + string.Format("for {0}=1,#{1} do", iPath, myPath));
            var.getWriteString(prefix + "\t", string.Format("{0}[{1}]", myPath, iPath),sb,forLayer+1);
            sb.AppendLine(prefix + "end");
        }
    }
}
