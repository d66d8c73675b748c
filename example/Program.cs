// The library's example: a builder over a stand-in target of two cores, each job once.
using System;
using Intel.DAL.Builders;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Services.TargetState;

// Each core gets a 32-bit eax and an 8-bit dr7 that starts invisible, so dr7 shows only while the
// context includes hidden children.
TargetStateNode Core(string strName, ulong ulValue) => new(strName, new TargetStateNode("eax", new BitData(32, ulValue)), new TargetStateNode("dr7", new BitData(8, 0)) { IsVisible = false });
var bs = new BuilderState(new TargetStateNode("target", Core("core0", 1), Core("core1", 3)));
// Show prints and then clears bs.Results, so each step prints only what the calls since the
// previous Show added.
void Show(string strStep) { Console.WriteLine(strStep + ": " + string.Join(" | ", bs.Results)); bs.Results.Clear(); }
bs.Read("*.eax");
Show("Read *.eax");
bs.Write("core0.eax", new BitData(32, 0xBEEF));
bs.FlushWrite("core0.eax");
bs.QueryTargetState("*.eax");
Show("Write and flush core0.eax, query *.eax");
bs.GetNextGenUniqueVisibleNames("*");
Show("Next generation");
bs.SetDecorationType(EDecorationType.Value);
bs.PushAndAddContextType(EContextType.Hidden);
bs.GetDecoratedTree("core0");
bs.PopContextType();
bs.GetDecoratedTree("core1");
Show("Decorated trees, with hidden registers, then after a pop");
// No node is named core9, so the read throws, and ex.GetType() prints the derived type rather than
// the base.
try { bs.Read("core9"); }
catch (BuilderStateBaseException ex) { Console.WriteLine(ex.GetType().Name + ": " + ex.Message); }
