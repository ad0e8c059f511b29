#!/bin/bash
# 替身主程序（stand-in main program），即更新器的 NeedOpenExe：记下自己已启动，然后以 GALRILIAMainApp
# （NeedCloseExe）之名运行五分钟，代表更新时要关闭的主程序。
cd "$(dirname "$0")"
echo "主程序已启动 $(date '+%F %T')" | tee -a MainApp.log
[ -x GALRILIAMainApp ] || cp /bin/sleep GALRILIAMainApp
exec ./GALRILIAMainApp 300
