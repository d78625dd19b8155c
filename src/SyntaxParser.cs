/*
 * Splits text into names, strings, numbers, operators and single special characters by feeding it
 * one char at a time through the state machine. The order of registration decides which state
 * claims a char more than one state could take: '/' goes to comments, and '+' or '-' go to numbers
 * before operators. A state that meets a char it does not take emits its token and returns false,
 * so that char starts the next token. parse collects every word passed to onWord.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class SyntaxParser : StateMachine<char, SyntaxParser>
{
    public class Word
    {
        public enum Type { Name, String, Number, Operator, Special }
        public Type type;
        public string value;
        public int row;
        public int col;

        public Word(Type t, string v)
        {
            type = t;
            value = v;
        }
    }

    private class BlankState : State
    {
        public string chars = " \r\t\n";

        public override bool fetch(char input)
        {
            return chars.IndexOf(input) >= 0;
        }
        public override bool get(char input)
        {
            if (chars.IndexOf(input) >= 0)
            {
                return true;
            }
            else
            {
                this.finish = true;
                return false;
            }
        }
    }

    private class CommentState : State
    {
        bool multipleLine = false;
        bool started = false;
        char last = '\0';

        public override bool fetch(char input)
        {
            return input == '/';
        }
        public override bool get(char input)
        {
            // The first call receives the opening '/' itself and only records it; the second char
            // decides between a line comment, a block comment and a plain '/' operator.
            if (!started)
            {
                if (last != '\0')
                {
                    started = true;
                    if (input == '/')
                    {
                        multipleLine = false;
                    }
                    else if (input == '*')
                    {
                        multipleLine = true;
                        // The opener's '*' is not kept as last, so it cannot also close the comment.
                        return true;
                    }
                    else
                    {
                        // Not a comment: this state is replaced by an operator already holding
                        // '/', and the current char is fed to it, so "/=" becomes one operator.
                        OperatorState newState = new OperatorState();
                        newState.value += '/';
                        mc.pop();
                        mc.push(newState);
                        return false;
                    }
                }
            }
            else if ((!multipleLine && input == '\n') || (multipleLine && last == '*' && input == '/'))
            {
                // A line comment ends by consuming its newline, and a block comment ends by
                // consuming its closing '/'.
                this.finish = true;
            }
            last = input;
            return true;
        }
    }

    private class NameState : State
    {

        public string value = string.Empty;

        public override bool fetch(char input)
        {
            return Char.IsLetter(input) || input == '_';
        }
        public override bool get(char input)
        {
            if (Char.IsLetterOrDigit(input) || input == '_')
            {
                value += input;
                return true;
            }
            else
            {
                this.finish = true;
                mc.onWord(new Word(Word.Type.Name, value));
                return false;
            }
        }
    }

    private class StringState : State
    {

        public string value = string.Empty;

        public override bool fetch(char input)
        {
            return input == '"';
        }
        public override bool get(char input)
        {
            // The opening quote is stored as the first char, and the next '"' closes the string
            // and is consumed; Substring then drops the stored quote, so the input "ab" emits ab.
            if (value.Length == 0 || input != '"')
            {
                value += input;
            }
            else
            {
                this.finish = true;
                mc.onWord(new Word(Word.Type.String, value.Substring(1, value.Length - 1)));
            }
            return true;
        }
    }

    private class NumberState : State
    {

        public string value = string.Empty;

        public override bool fetch(char input)
        {
            // A leading '+' or '-' starts a number; these chars also appear in the operator set
            // listed later, so templates order matters.
            return Char.IsDigit(input) || input == '-' || input == '+';
        }
        public override bool get(char input)
        {
            if (value.Length == 0 && (input == '-' || input == '+'))
            {
                // The sign belongs to the number: a minus is kept, a plus is dropped when the
                // number is emitted.
                value += input;
                return true;
            }
            // Digits and dots accumulate. For example "x -1" yields the Number -1, "- 1" yields
            // the Operator "-" and then 1, and "--" yields one Operator "--".
            if (Char.IsDigit(input) || input == '.')
            {
                value += input;
                return true;
            }
            else if (value == "-" || value == "+")
            {
                // A sign without digits is an operator: replaces this state with an operator
                // already holding it, and the current char is reprocessed by it.
                OperatorState newState = new OperatorState();
                newState.value += value;
                mc.pop();
                mc.push(newState);
                return false;
            }
            else
            {
                this.finish = true;
                mc.onWord(new Word(Word.Type.Number, value.TrimStart('+')));
                return false;
            }
        }
    }

    private class OperatorState : State
    {
        public string value = string.Empty;
        public string chars = "+-*/!&|><=~";

        public override bool fetch(char input)
        {
            return chars.IndexOf(input) >= 0;
        }
        public override bool get(char input)
        {
            // Consecutive operator chars merge into a single token, such as "<=" or "&&".
            if (chars.IndexOf(input) >= 0)
            {
                value += input;
                return true;
            }
            else
            {
                this.finish = true;
                mc.onWord(new Word(Word.Type.Operator, value));
                return false;
            }
        }
    }

    private class SpecialState : State
    {
        public string chars = "\\()[]{},.:;";

        public override bool fetch(char input)
        {
            return chars.IndexOf(input) >= 0;
        }
        public override bool get(char input)
        {
            // Single-char tokens finish immediately.
            this.finish = true;
            // Returning true consumes the char, so ".5" gives "." and then 5, while "3.5" stays a
            // single number.
            mc.onWord(new Word(Word.Type.Special, input.ToString()));
            return true;
        }
    }

    /// <summary>
    /// The text and the index of the char being fed, both read by position.
    /// </summary>
    private string s;
    private int i;
    private List<Word> result;
    private bool isSendPosition;

    public SyntaxParser()
    {
        registerTemplate(new BlankState());
        registerTemplate(new CommentState());
        registerTemplate(new NameState());
        registerTemplate(new StringState());
        registerTemplate(new NumberState());
        registerTemplate(new OperatorState());
        registerTemplate(new SpecialState());
    }

    public int[] position
    {
        get
        {
            // Recounts from the start of the text up to the char being fed. A word therefore gets
            // the row and column of the char that ended it: the char after a name, number or
            // operator, or the closing quote or special char itself. For example in "ab c" the
            // name ab gets row 1, column 3.
            int row = 1;
            int col = 1;
            for (int a = 0; a != i; a++)
            {
                if (s[a] == '\n')
                {
                    row++;
                    col = 1;
                }
                else
                {
                    col++;
                }
            }
            return new int[] { row, col };
        }
    }

    public List<Word> parse(string str, bool sendPosition = false)
    {
        s = str;
        isSendPosition = sendPosition;
        result = new List<Word>();
        // Nothing left open by an earlier parse carries over.
        stateStack.Clear();
        // Chars that no template accepts, such as '#', are dropped by the state machine.
        for (i = 0; i != s.Length; ++i)
        {
            get(s[i]);
        }
        // A line end finishes a token still open at the end of input; an open string or block
        // comment is dropped.
        get('\n');
        return result;
    }

    public virtual void onWord(Word w)
    {
        // Without sendPosition, row and col stay 0.
        if (isSendPosition)
        {
            int[] pos = position;
            w.row = pos[0];
            w.col = pos[1];
        }
        result.Add(w);
    }
}
