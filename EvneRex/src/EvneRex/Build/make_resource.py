#!/usr/bin/env python3
"""Build step: makes the C# class EvneRex.Resource from the app's Resources folder with aapt.

Usage: make_resource.py <Resources dir> <AndroidManifest.xml> <obj dir> <output .cs>
aapt takes only lowercase file names, so it gets a copy with lowercased names; the class keeps
the names as the files are written (as Xamarin.Android does)."""
import glob, os, re, shutil, subprocess, sys

FRAMEWORK = "/usr/share/android-framework-res/framework-res.apk"
CLASSES = {"attr": "Attribute", "dimen": "Dimension", "bool": "Boolean", "anim": "Animation"}
KEYWORDS = set("""abstract as base bool break byte case catch char checked class const continue decimal default
delegate do double else enum event explicit extern false finally fixed float for foreach goto if implicit in int
interface internal is lock long namespace new null object operator out override params private protected public
readonly ref return sbyte sealed short sizeof stackalloc static string struct switch this throw true try typeof
uint ulong unchecked unsafe ushort using virtual void volatile while""".split())  # such a name gets "@"

res, manifest, work, output = sys.argv[1:5]
work = os.path.join(work, "aapt")
shutil.rmtree(work, ignore_errors=True)
names = {}
for folder in sorted(os.listdir(res)):
    os.makedirs(os.path.join(work, "res", folder))
    for name in os.listdir(os.path.join(res, folder)):
        shutil.copy(os.path.join(res, folder, name), os.path.join(work, "res", folder, name.lower()))
        stem = name.split(".")[0]
        names[(folder.split("-")[0], stem.lower())] = stem
subprocess.run(["aapt", "package", "-f", "-m", "-J", work, "-M", manifest,
                "-S", os.path.join(work, "res"), "-I", FRAMEWORK], check=True)
java = open(glob.glob(os.path.join(work, "**", "R.java"), recursive=True)[0]).read()

lines = ["// Made at build time by Build/make_resource.py from Resources (aapt); not committed.",
         "namespace EvneRex", "{", "\tpublic partial class Resource", "\t{"]
for kind, body in re.findall(r"public static final class (\w+) \{(.*?)\n    \}", java, re.S):
    fields = re.findall(r"public static final int (\w+)=(0x[0-9a-f]+);", body)
    if not fields:
        continue
    lines += ["\t\tpublic partial class " + CLASSES.get(kind, kind.capitalize()), "\t\t{"]
    lines += ["\t\t\tpublic const int %s%s = %s;" % ("@" if n in KEYWORDS else "", names.get((kind, n), n), v) for n, v in fields]
    lines += ["\t\t}"]
lines += ["\t}", "}", ""]
open(output, "w").write("\n".join(lines))
