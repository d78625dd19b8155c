/*
 * Reads a .prot protocol definition into struct and message descriptions and emits Lua
 * constructors for them. parse splits the file into words with SyntaxParser and feeds each word to
 * the state machine. IncludeState, StructState and MessageState are registered as templates, each
 * chosen by its leading keyword in fetch, and VarState is pushed for each field inside a body. An
 * included file is read by a nested ProtocolParser that shares the caller's dependency list and
 * merges its structs in, marked not exportable. toLua reads only what parse collected, so it must
 * come after parse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Protocol
{
	public class Struct
	{
		/// <summary>
		/// Copied from the parser that read the struct; toLua skips the struct when this is false.
		/// </summary>
		public bool exportable;
		public string name;
		public List<Var> vars = new List<Var>();
	}

	public class Message
	{
		/// <summary>
		/// Kept as the raw word text and written verbatim into the generated Lua.
		/// </summary>
		public string id;
		public string name;
		/// <summary>
		/// Both flags may be set; they come from request and response keywords placed before the
		/// message name.
		/// </summary>
		public bool isRequest;
		public bool isResponse;
		public List<Var> vars = new List<Var>();
	}

	public class ProtocolParser : StateMachine<SyntaxParser.Word, ProtocolParser>
	{
		/// <summary>
		/// 协议文件路径
		/// </summary>
		public string path;
		/// <summary>
		/// 协议文件名，包含.prot后缀
		/// </summary>
		public string name;
		/// <summary>
		/// 是否可以导出，包含该文件的某些协议中存在共用的struct，
		/// 这些共用的struct只能被一个包含他的协议所导出，避免导出重复
		/// </summary>
		public bool exportable;

		//库文件依赖关系，每个protocol文件依赖其他protocol文件
		List<string> dependencies = new List<string>();
		//协议列表
		List<Message> msgs = new List<Message>();
		//共享的struct列表
		Dictionary<string, Struct> structs = new Dictionary<string, Struct>();
		
		public ProtocolParser()
		{
			registerTemplate(new IncludeState());
			registerTemplate(new StructState());
			registerTemplate(new MessageState());
		}
		
		public Dictionary<string, Struct> parse(List<string> dependencies, string path, string name,
			bool exportable = true)
		{
			// The list is kept by reference and handed on to included parsers, so every nested
			// parse appends to the same list.
			this.dependencies = dependencies;
			this.path = path;
			this.name = name;
			this.exportable = exportable;

			SyntaxParser sp = new SyntaxParser();
			
			//remove extension name, if any
			var withoutExtension = Path.GetFileNameWithoutExtension(name);
			// Both "login.txt" and "login" become "login.prot". The path is joined by plain
			// concatenation, so it needs a trailing separator. this.name keeps the name as passed
			// and is the one error messages use.
			name = withoutExtension + ".prot";
			
			string allText = File.ReadAllText(path + name);
			List<SyntaxParser.Word> words = sp.parse(allText, true);
			foreach (SyntaxParser.Word word in words)
			{
				try
				{
					get(word);
				}
				catch (Exception e)
				{
					// Wraps any failure with the file name and the row and column of the word
					// being handled, plus the inner message and stack trace.
					throw new Exception(string.Format("{0} =>({1},{2}) \n{3}\n{4}",
						name, word.row, word.col, e.Message, e.StackTrace));
				}
			}
			
			// The bare name is added once, after this file's includes have added theirs, so
			// included files come before the files that include them.
			var addDependee = true;
			foreach (string str in dependencies)
			{ 
				if (str != withoutExtension) continue;
				addDependee = false;
				break;
			}
			if (addDependee) dependencies.Add(withoutExtension);

			// Holds this file's structs and those merged from includes.
			return structs;
		}

		/// <summary>
		/// 生成lua代码
		/// </summary>
		public string toLua()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Struct stru in structs.Values)
			{
				if (!stru.exportable)
				{
					continue; //not exportable, it was dumped somewhere else
				}

				sb.AppendLine("--struct");
				sb.AppendLine("function protocol." + stru.name + "()");
				sb.AppendLine("\tlocal stru = {}");
				foreach (Var var in stru.vars)
				{
					// Each field writes its own initialisation line, indented by one tab and
					// prefixed with "stru.".
					var.getInitString("\t", "stru.", sb, 0);
				}
				sb.AppendLine("\treturn stru");
				sb.AppendLine("end\n");
			}

			foreach (Message msg in msgs)
			{
				sb.AppendLine("\n--message");
				sb.AppendLine("function protocol." + msg.name + "()");
				sb.AppendLine("\tlocal msg = {}");
				sb.AppendLine(string.Format("\tmsg.id = {0}", msg.id));

				foreach (Var var in msg.vars)
				{
					var.getInitString("\t", "msg.", sb, 0);
				}

				// send writes every field into a ByteBuffer in declaration order, and read below
				// reads them back in that same order, so both sides depend on the field order in
				// the .prot file.
				if (msg.isRequest)
				{
					sb.AppendLine("\t--request definition");
					sb.AppendLine("\tmsg.send = function(self)");
					sb.AppendLine("\t\tlocal buffer = ByteBuffer.New()");
					foreach (Var var in msg.vars)
					{
						var.getWriteString("\t\t", "self.", sb, 0);
					}

					sb.AppendLine("\t\tnetworkMgr:SendMessage(buffer)");
					sb.AppendLine("\tend");
				}

				if (msg.isResponse)
				{
					sb.AppendLine("\t--response definition");
					sb.AppendLine("\tmsg.read = function(self, buffer)");
					foreach (Var var in msg.vars)
					{
						var.getReadString("\t\t", "self.", sb, 0);
					}

					sb.AppendLine("\tend");
				}

				sb.AppendLine("\treturn msg");
				sb.AppendLine("end");
				// Maps the message id to its name in a Lua table; the id is placed inside quotes
				// here, unlike msg.id above.
				sb.AppendLine(string.Format("_G.protocol.reflections['{0}'] = '{1}'\n", msg.id, msg.name));
			}

			return sb.ToString();
		}

		class IncludeState : State
		{
			enum Status
			{
				Unknown,
				Include,
				Name
			}

			Status st;
			string name;

			public override bool fetch(SyntaxParser.Word input)
			{
				return input.value == "include";
			}

			/// <summary>
			/// Expects the words include, a file name and a semicolon. For "include common;" it
			/// parses common.prot with exportable false.
			/// </summary>
			public override bool get(SyntaxParser.Word input)
			{
				if (st == Status.Unknown && input.value == "include")
				{
					st = Status.Include;
					return true;
				}

				if (st == Status.Include)
				{
					st = Status.Name;
					name = input.value;
					return true;
				}

				if (st == Status.Name && input.value == ";")
				{
					finish = true;
					ProtocolParser sub = new ProtocolParser();
					Dictionary<string, Struct> structs = sub.parse(mc.dependencies, mc.path, name, false);
					foreach (KeyValuePair<string, Struct> kv in structs)
					{
						// A struct name that is already known keeps its first definition.
						if (!mc.structs.ContainsKey(kv.Key))
						{
							mc.structs.Add(kv.Key, kv.Value);
						}
					}

					return true;
				}

				// Any word out of order ends up here, and the message names the state class and
				// the step reached.
				throw new Exception("protocol " + mc.name + "语法错误 ： " + GetType().Name + "." + st.ToString());
			}
		}

		class StructState : State
		{
			enum Status
			{
				Unknown,
				Struct,
				Name,
				Body
			}

			Status st;
			Struct stru;

			public override bool fetch(SyntaxParser.Word input)
			{
				return input.value == "struct";
			}

			/// <summary>
			/// Expects the words struct, a name and {, then fields until }.
			/// </summary>
			public override bool get(SyntaxParser.Word input)
			{
				if (st == Status.Unknown && input.value == "struct")
				{
					st = Status.Struct;
					stru = new Struct();
					stru.exportable = mc.exportable;
					return true;
				}

				if (st == Status.Struct)
				{
					st = Status.Name;
					stru.name = input.value;
					return true;
				}

				if (st == Status.Name && input.value == "{")
				{
					st = Status.Body;
					return true;
				}

				if (st == Status.Body)
				{
					if (input.value == "}")
					{
						// A duplicate struct name is ignored, and the first definition is kept.
						if (!mc.structs.ContainsKey(stru.name))
						{
							mc.structs.Add(stru.name, stru);
						}

						finish = true;
						return true;
					}

					// Any word other than } opens a field, so VarState takes over with this
					// struct's list. Returning false means this state does not use the word, which
					// VarState then reads as the field's type.
					mc.push(new VarState(stru.vars));
					return false;
				}

				throw new Exception("protocol " + mc.name + "语法错误 ： " + GetType().Name + "." + st.ToString());
			}
		}

		class MessageState : State
		{
			enum Status
			{
				Unknown,
				Message,
				Name,
				ID,
				Body,
			}

			Status st;
			Message msg;

			public override bool fetch(SyntaxParser.Word input)
			{
				return input.value == "message";
			}

			public override bool get(SyntaxParser.Word input)
			{
				if (st == Status.Unknown && input.value == "message")
				{
					st = Status.Message;
					msg = new Message();
					return true;
				}

				// Any number of request or response words may come first; the first other word is
				// the name, and the next one is the id. "message request Login 7 {" sets
				// isRequest, name Login and id 7.
				if (st == Status.Message)
				{
					if (input.value == "request")
					{
						msg.isRequest = true;
					}
					else if (input.value == "response")
					{
						msg.isResponse = true;
					}
					else
					{
						st = Status.Name;
						msg.name = input.value;
					}

					return true;
				}

				if (st == Status.Name)
				{
					st = Status.ID;
					msg.id = input.value;
					return true;
				}

				if (st == Status.ID && input.value == "{")
				{
					st = Status.Body;
					return true;
				}

				if (st == Status.Body)
				{
					if (input.value == "}")
					{
						// Messages are kept in source order, which is the order toLua emits them.
						mc.msgs.Add(msg);
						finish = true;
						return true;
					}

					mc.push(new VarState(msg.vars));

					return false;
				}

				throw new Exception("protocol " + mc.name + "语法错误 ： " + GetType().Name + "." + st.ToString());
			}
		}

		class VarState : State
		{
			enum Status
			{
				Unknown,
				Type,
				Array_Left,
				Array_Right,
				Name,
				Value,
				End,
			}

			Status st;
			List<Var> vars;

			//state attributes
			Var var;
			string typename;

			public VarState(List<Var> vars)
			{
				this.vars = vars;
			}

			/// <summary>
			/// Expects a type, an optional "[" and "]", a name, an optional "=" and a value, then
			/// ";". For "int[] ids;" the states run Type, Array_Left, Array_Right, then Name, and
			/// the Var is built with the array flag true. A "[" not followed by "]" throws.
			/// </summary>
			public override bool get(SyntaxParser.Word input)
			{
				if (st == Status.Unknown)
				{
					st = Status.Type;
					typename = input.value;
					return true;
				}

				if (st == Status.Type && input.value == "[")
				{
					st = Status.Array_Left;
					return true;
				}

				if (st == Status.Array_Left && input.value == "]")
				{
					st = Status.Array_Right;
					return true;
				}

				// In the Type state any word other than "[" is the name; the Var is built only
				// now, once it is known whether brackets were seen.
				if (st == Status.Type || st == Status.Array_Right)
				{
					var = Var.fromString(mc.structs, typename, st == Status.Array_Right);
					var.name = input.value;
					st = Status.Name;
					return true;
				}

				if (st == Status.Name && input.value == "=")
				{
					st = Status.Value;
					return true;
				}

				if (st == Status.Value)
				{
					st = Status.End;
					var.value = input.value;
					return true;
				}

				//end
				if ((st == Status.Name || st == Status.End) && input.value == ";")
				{
					// The finished field is added to the owning list, and the state pops itself so
					// the enclosing struct or message state gets the next word.
					finish = true;
					vars.Add(var);
					mc.pop();
					return true;
				}

				throw new Exception("protocol " + mc.name + "语法错误 ： " + GetType().Name + "." + st.ToString());
			}
		}
	}
}
