/*
 * Writes coloured lines to the console and reads yes/no answers from the keyboard. Each method
 * sets Console.ForegroundColor before writing and none restores it, so the colour carries over
 * into any later console output. The three LogTab/LogTable helpers pad the first name with spaces
 * to a fixed width before logging.
 */
using ClosedXML.Excel;
using ExcelDataReader;
using LitJson;
using System;
using System.IO;

public static class MyConsloe
{
    public static void Log(string log, ConsoleColor color = ConsoleColor.White)
    {
        Console.ForegroundColor = color;
        Console.WriteLine(log);
    }

    public static void Error(string err)
    {
        Console.ForegroundColor = ConsoleColor.Red;
        Console.WriteLine("Error: " + err);
    }


    public static void Warn(string warn)
    {
        Console.ForegroundColor = ConsoleColor.Yellow;
        Console.WriteLine("Warn: " + warn);
    }


    //点击了Y or N ?
    public static bool InputKeyIsContinue(string hint)
    {
        // Loops until the key is Y or N, reprompting on any other key; ConsoleKey names letters in
        // upper case, so a lowercase y or n also matches.
        while (true)
        {
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(hint + " (y/n)");

            var c = Console.ReadKey().Key.ToString();
            if (c == "Y")
            {
                return true;
            }
            else if (c == "N")
            {
                return false;
            }
        }
    }


    public static void LogTabName(string srcTabName, string jsonName)
    {
        //增加空格 对齐日志
        if (srcTabName.Length < 15)
        {
            // Pads to 15 characters, e.g. a 10-character name gets 5 spaces; longer names are left
            // as they are.
            for (int i = (15 - srcTabName.Length), j = 0; j < i; j++)
            {
                srcTabName += " ";
            }
        }

        Log("文件: " + srcTabName + "\t\t  导出表名: " + jsonName, ConsoleColor.Green);
    }


    public static void LogTabScriptsName(string srcTabName, string jsonName)
    {
        //增加空格 对齐日志
        if (srcTabName.Length < 20)
        {
            // Same padding, to a width of 20.
            for (int i = (20 - srcTabName.Length), j = 0; j < i; j++)
            {
                srcTabName += " ";
            }
        }

        Log("导出脚本: " + srcTabName + "\t\t  脚本名: " + jsonName, ConsoleColor.Green);
    }


    public static void LogTableName(string srcTabName, string jsonName)
    {
        //增加空格 对齐日志
        if (srcTabName.Length < 36)
        {
            // Width 36 here; the second argument is printed under the elapsed-time label.
            for (int i = (36 - srcTabName.Length), j = 0; j < i; j++)
            {
                srcTabName += " ";
            }
        }

        Log("Read File: " + srcTabName + "\t\t  耗时: " + jsonName, ConsoleColor.White);
    }
}
