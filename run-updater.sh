#!/bin/bash
# 构建更新器，用 stubs/app 在 bin/app 布置一个应用目录，把网络探测指向替身更新服务器（stubs/update-server，
# 127.0.0.1:8765）并启动它，先启动正在运行的旧主程序，再在当前显示器上运行更新器；更新器结束时停止服务器。
set -e
cd "$(dirname "$0")"
PORT=8765
APP=bin/app
rm -rf "$APP"
dotnet build GALRILIAAutoUpdater -o "$APP"
cp stubs/app/* "$APP"
sed -i -e 's/www.baidu.com/127.0.0.1/' -e "s/\"80\"/\"$PORT\"/" "$APP/GALRILIAAutoUpdater.exe.config"
python3 -m http.server $PORT --bind 127.0.0.1 --directory stubs/update-server >/dev/null 2>&1 &
trap "kill $!" EXIT
"$APP/MainApp.sh" &
cd "$APP"
MONO_IOMAP=all mono GALRILIAAutoUpdater.exe
