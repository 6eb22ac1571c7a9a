/*
 * Reads the first command-line argument, matches it against a fixed set of command words and
 * writes a response to the console, keeping no state between runs. The run command echoes its
 * optional positional arguments, then prints progress from 0 % to 99 % before printing PASS.
 */
using System;
using System.Threading;

namespace FWUpdateTestApp
{
    class Program
    {
        private const string _defaultCommandClassName = "DefaultCommands";

        static void Main(string[] args)
        {
            if (args.Length != 0)
            {
                string command = args[0].ToLower();

                Console.WriteLine("Argument lenght: " + args.Length);                
                // Matching uses Contains on the lowercased argument, so "--Address" or "myrunner"
                // also match. The checks go in order, so an argument containing both "address" and
                // "run" takes this branch.
                if (command.Contains("address"))
                {
                    if (args.Length > 1)
                    {
                        Console.WriteLine("address " + args[1]);
                    }
                    else
                        Console.WriteLine("address activated");
                }
                else if (command.Contains("hexfile"))
                {
                    if (args.Length > 1)
                    {
                        Console.WriteLine("hexfile " + args[1]);
                    }
                    else
                        Console.WriteLine("hexfile activated");
                }
                else if (command.Contains("version"))
                {
                    Console.WriteLine("v00.00.00");
                }
                else if (command.Contains("run"))
                {
                    string address = "E0";
                    string port = "No COM";
                    string hexFile = "No Hex File";

                    // Arguments are positional: address, then port, then hex file. Missing ones
                    // keep the defaults above, and the summary line prints only when an address is
                    // given.
                    if (args.Length > 1)
                    {
                        address = args[1];
                        if(args.Length > 2)
                        {
                            port = args[2];
                            if(args.Length > 3)
                            {
                                hexFile = args[3];
                            }
                        }
                        Console.WriteLine($"Received => Address: {address}, Port: {port}, hexfile: {hexFile}");

                    }
                    // One hundred steps of 100 ms each keep the process busy for about ten seconds
                    // before PASS.
                    for (int i = 0; i < 100; i++)
                    {
                        Console.WriteLine(i + " %");
                        Thread.Sleep(100);
                    }
                    Console.WriteLine("PASS");
                }
            }
            else
            {
                Console.WriteLine("No Argument received");
            }
        }
    }
}
