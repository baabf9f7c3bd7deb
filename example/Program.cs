/*
 * Prints the whole diagnostics report to the console with default separators.
 */
using System;
using Mirinex;

Console.WriteLine(Diags.RenderAll());
