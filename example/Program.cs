/*
 * Posts the toolpath file args[1] with the parameter file args[0], writing to the console.
 */
using System.IO;
using ZalsaNia.Cam.NC.PostProcessors.Bases.Philips.Dmg;

new PostProcessorBasePhilipsDmgDmuFD().Run(File.ReadAllText(args[0]), File.ReadAllText(args[1]));
